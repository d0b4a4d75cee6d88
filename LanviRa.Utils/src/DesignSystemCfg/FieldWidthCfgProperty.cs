/*
 * Defines a drop-down config property for the CSS width of a field, with two choices: keep the
 * field's own size or fill its container.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class FieldWidthCfgProperty : ComboCfgProperty
	{
		/// <summary>
		/// Each read builds a new array, so callers can't change the shared list; values and
		/// descriptions pair by index, e.g. "100%" with "Fill container".
		/// </summary>
		static string[] m_values
		{
			get
			{
				return new string[] { "auto", "100%", };
			}
		}

		static string[] m_descriptions
		{
			get
			{
				return new string[] { "Field size", "Fill container" };
			}
		}

		public override CfgPropertyTypes Type
		{
			get
			{
				return CfgPropertyTypes.FieldWidth;
			}
		}

		protected override string[] ItemValues
		{
			get
			{
				return m_values;
			}
		}

		protected override string[] ItemDescriptions
		{
			get
			{
				return m_descriptions;
			}
		}

		public override string CssPropertyName
		{
			get
			{
				return "width";
			}
		}

		public override bool EmptyItem
		{
			get
			{
				return false;
			}
		}
	}
}
