/*
 * Map entry linking a file to a control and class, stored as XML attributes.
 */
using System.Xml.Serialization;

namespace LanviRa.Utils.Preview.StaticMaps
{
	public class ImageControlStaticMap : FileStaticMap
	{
		[XmlAttribute("controlName")]
		public string ControlName;

		[XmlAttribute("className")]
		public string ClassName;
	}
}
