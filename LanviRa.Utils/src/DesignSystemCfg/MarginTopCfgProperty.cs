/*
 * Size config property mapped to CSS margin-top; the rest comes from SizeCfgProperty.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class MarginTopCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get
			{
				return CfgPropertyTypes.MarginTop;
			}
		}

		public override string CssPropertyName
		{
			get
			{
				return "margin-top";
			}
		}
	}
}
