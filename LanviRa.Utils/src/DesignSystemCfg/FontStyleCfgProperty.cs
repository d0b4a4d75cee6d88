/*
 * Config property for CSS font-style that accepts only a fixed list of keywords.
 */
using System;
using System.Linq;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class FontStyleCfgProperty : CfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get
			{
				return CfgPropertyTypes.FontStyle;
			}
		}

		public override string CssPropertyName
		{
			get
			{
				return "font-style";
			}
		}
		public static readonly string[] Values = new string[] { "normal", "italic", "oblique" };

		/// <summary>
		/// A null or empty value counts as valid, meaning nothing is set. Otherwise the match is
		/// exact and case-sensitive, so "Italic" fails.
		/// </summary>
		public override bool IsValidValue(string value)
		{
			return string.IsNullOrEmpty(value) || Values.Contains(value);
		}

	}
}
