/*
 * Config property for CSS font-weight that is limited to two keywords.
 */
using System;
using System.Linq;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class FontWeightCfgProperty : CfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get
			{
				return CfgPropertyTypes.FontWeight;
			}
		}

		public override string CssPropertyName
		{
			get
			{
				return "font-weight";
			}
		}
		public static readonly string[] Values = new string[] { "normal", "bold" };

		/// <summary>
		/// Null or empty passes; any other value must equal "normal" or "bold" exactly, so numeric
		/// weights such as "700" are rejected.
		/// </summary>
		public override bool IsValidValue(string value)
		{
			return string.IsNullOrEmpty(value) || Values.Contains(value);
		}

	}
}
