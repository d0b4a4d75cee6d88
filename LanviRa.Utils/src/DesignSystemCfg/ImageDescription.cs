/*
 * XML-serializable pair that links an image name to a color name, both read from XML attributes.
 */
using System.Xml.Serialization;
using System.Xml;



using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Udm.Framework;

using Jalnora.Architecture.BL.Framework.Dynamics;
using Jalnora.Genexus.Common.Packaging;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Helpers;


namespace LanviRa.Utils.DesignSystemCfg
{
	public class ImageDescription
	{
		[XmlAttribute("name")]
		public string Name;

		[XmlAttribute("color")]
		public string ColorName;

		/// <summary>
		/// Joins name and color with a colon, e.g. Name "logo" and ColorName "primary" give
		/// "logo:primary"; a null part becomes empty text.
		/// </summary>
		public override string ToString()
		{
			return Name + ":" + ColorName;
		}
	}
}
