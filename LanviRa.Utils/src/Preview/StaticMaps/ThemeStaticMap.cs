/*
 * Object map entry that also records a color palette as an XML attribute.
 */
using System.Xml.Serialization;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;

namespace LanviRa.Utils.Preview.StaticMaps
{
	public class ThemeStaticMap : ObjectStaticMap
	{
		[XmlAttribute]
		public string ColorPalette;
	}
}
