/*
 * Size config property that maps to CSS margin-bottom; all other behavior is inherited from
 * SizeCfgProperty.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class MarginBottomCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get
			{
				return CfgPropertyTypes.MarginBottom;
			}
		}

		public override string CssPropertyName
		{
			get
			{
				return "margin-bottom";
			}
		}
	}
}
