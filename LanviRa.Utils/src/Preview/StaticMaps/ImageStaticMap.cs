/*
 * Object map entry for images, fixed to the img type and compared by theme plus qualified name.
 */
using System;
using System.Xml.Serialization;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;

namespace LanviRa.Utils.Preview.StaticMaps
{
	public class ImageStaticMap : ObjectStaticMap
	{
		[XmlAttribute]
		public string ThemeName;

		public ImageStaticMap()
			: base()
		{
			base.Type = PreviewStaticMaps.ObjectType.img;
		}

		/// <summary>
		/// The setter discards values and XmlIgnore keeps Type out of the XML, so it stays img.
		/// </summary>
		[XmlIgnore]
		public override PreviewStaticMaps.ObjectType Type
		{
			get
			{
				return base.Type;
			}
			set
			{
			}
		}

		public override bool Equals(object obj)
		{
			if (obj is ImageStaticMap)
			{
				return ThemeName == ((ImageStaticMap)obj).ThemeName && QualifiedName == ((ImageStaticMap)obj).QualifiedName;
			}
			return false;
		}

		/// <summary>
		/// Both names must be non-null, or hashing throws.
		/// </summary>
		public override int GetHashCode()
		{
			return ThemeName.GetHashCode() + QualifiedName.GetHashCode();
		}
	}
}
