/*
 * Identifies a colored property of a styled element by its element id and property name, so
 * references can act as keys in hashed collections.
 */
using System;
using Jalnora.Common.Helpers;


namespace LanviRa.Utils
{
	using System;
	using global::LanviRa.Utils.DesignSystemCfg;
	public class ColorReference
	{
		public readonly string ElementId;
        public readonly string GxPropertyName;
		public CssSelectorTypes ElementType;

		public ColorReference(string elementId, string gxPropertyName)
		{
			ElementId = elementId;
			GxPropertyName = gxPropertyName;
		}

		/// <summary>
		/// The id is lowercased before hashing, so ids that differ only in case hash alike. A null
		/// id adds nothing, which leaves just the property name.
		/// </summary>
		public override int GetHashCode()
		{
			return (ElementId?.ToLowerInvariant() + GxPropertyName).GetHashCode();
		}

		public override bool Equals(object obj)
		{
			var elemRef = obj as ColorReference;
			return elemRef != null && Strings.EqualsIgnoreCase(elemRef.ElementId, ElementId) && elemRef.GxPropertyName.Equals(GxPropertyName);
		}

		public override string ToString()
		{
			return string.Format("{0}:{1}:{2}", ElementType, ElementId, GxPropertyName);
		}
	}
}
