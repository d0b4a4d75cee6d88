/*
 * Size config property for CSS min-height that takes its tokens from the "spacing" set, like
 * HeightCfgProperty.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class MinHeightCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get
			{
				return CfgPropertyTypes.MinHeight;
			}
		}

		public override string CssPropertyName
		{
			get
			{
				return "min-height";
			}
		}
		public override string TokenSet
		{
			get
			{
				return "spacing";
			}
		}
}
}
