/*
 * XML-bound color variant identified by name; Equals compares names ignoring case, and ToString
 * returns the name.
 */
using System.Xml.Serialization;
using Jalnora.Common.Helpers;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class SupportedColorVariant
	{
		[XmlAttribute("name")]
		public string Name;

		[XmlAttribute("description")]
		public string Description = string.Empty;

		public override int GetHashCode()
		{
			return Name.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj is SupportedColorVariant variant)
				return Strings.EqualsIgnoreCase(Name, variant.Name);
			return false;
		}

		public override string ToString() => Name;

		/// <summary>
		/// Default variant whose name and description are both the light color variant constant.
		/// </summary>
		public static SupportedColorVariant Empty = new SupportedColorVariant()
		{
			Name = DesignSystemOptions.Definitions.ColorVariant.Light,
			Description = DesignSystemOptions.Definitions.ColorVariant.Light
		};
	}
}
