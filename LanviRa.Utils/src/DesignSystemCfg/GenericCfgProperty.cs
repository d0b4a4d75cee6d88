/*
 * Config property for any CSS property that has no class of its own; its CSS name is worked out
 * once, in the constructor, from the given property name.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class GenericCfgProperty : CfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get
			{
				return CfgPropertyTypes.Generic;
			}
		}
		private readonly string cssPropertyName;
		public override string CssPropertyName
		{
			get
			{
				return cssPropertyName;
			}
		}

		public GenericCfgProperty(string gxPropertyName)
		{
			cssPropertyName = GetCssPropertyName(gxPropertyName);
		}
	}
}
