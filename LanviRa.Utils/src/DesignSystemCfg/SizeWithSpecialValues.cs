/*
 * Size property that also accepts the keyword auto, matched ignoring case. A special value is kept
 * as typed and returned by Value ahead of the base value, which still receives every assignment.
 */
using System;
using System.Linq;

namespace LanviRa.Utils.DesignSystemCfg
{
	public abstract class SizeWithSpecialValues : SizeCfgProperty
	{
		private readonly string[] SpecialValues = new string[] { "auto" };
		private string m_specialValue;

		public override string Value
		{
			get => this.m_specialValue ?? base.Value;
			set
			{
				if (IsSpecialValue(value))
					this.m_specialValue = value;
				else
					this.m_specialValue = null;
				base.Value = value;
			}
		}

		private bool IsSpecialValue(string value)
		{
			return SpecialValues.FirstOrDefault(x => x.Equals(value, StringComparison.CurrentCultureIgnoreCase)) != null;
		}

		public override bool ValidValue(string value)
		{
			return base.ValidValue(value) || IsSpecialValue(value);
		}
	}
}
