/*
 * Map entry for a named object, serialized as XML with the image and theme subclasses allowed;
 * equality needs matching Type and QualifiedName.
 */
using System;
using System.Xml.Serialization;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;

namespace LanviRa.Utils.Preview.StaticMaps
{
	[XmlInclude(typeof(ImageStaticMap))]
	[XmlInclude(typeof(ThemeStaticMap))]
	public class ObjectStaticMap : FileStaticMap
	{
		/// <summary>
		/// Backing store that ImageStaticMap reaches through base.Type.
		/// </summary>
		private PreviewStaticMaps.ObjectType _type;

		[XmlAttribute]
		public string QualifiedName;

		[XmlAttribute]
		public virtual PreviewStaticMaps.ObjectType Type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}

		public override bool Equals(object obj)
		{
			if (!(obj is ObjectStaticMap))
			{
				return false;
			}
			// FileName is not compared here, so entries with different files can be equal.
			if (Type.Equals(((ObjectStaticMap)obj).Type))
			{
				return QualifiedName == ((ObjectStaticMap)obj).QualifiedName;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return Type.GetHashCode() + QualifiedName.GetHashCode();
		}
	}
}
