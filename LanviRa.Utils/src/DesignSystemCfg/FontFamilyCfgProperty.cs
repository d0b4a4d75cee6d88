/*
 * Config property for CSS font-family; its value may be quoted or left bare, and its tokens come
 * from the "fonts" set.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class FontFamilyCfgProperty : CfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get
			{
				return CfgPropertyTypes.FontFamily;
			}
		}

		public override string CssPropertyName
		{
			get
			{
				return "font-family";
			}
		}

		/// <summary>
		/// Returned by ValueIsDelimited; quotes are allowed but not required, as with font names
		/// that contain spaces.
		/// </summary>
		private readonly DelimitOptions wk = DelimitOptions.QuotesOptional;

		public override DelimitOptions ValueIsDelimited
		{
			get
			{
				return wk;
			}
		}

		public override string TokenSet
		{
			get
			{
				return "fonts";
			}
		}
	}
}
