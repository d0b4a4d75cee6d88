/*
 * Size config property for CSS font-size that draws its tokens from the "fontSizes" set;
 * everything else comes from SizeCfgProperty.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class FontSizeCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get
			{
				return CfgPropertyTypes.FontSize;
			}
		}

		public override string CssPropertyName
		{
			get
			{
				return "font-size";
			}
		}
		public override string TokenSet
		{
			get
			{
				return "fontSizes";
			}
		}
	}
}
