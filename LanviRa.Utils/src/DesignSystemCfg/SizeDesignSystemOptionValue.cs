/*
 * Holds one size option value as a decimal and a unit, parsed from OldValue on first access and
 * turned back into text by Value. Setting Value parses the new text; setting DecimalValue or Unit
 * marks the value non-null.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
	public class SizeDesignSystemOptionValue : CfgProperty.DesignSystemOptionValue
	{
		private bool m_valuesLoaded;
		private decimal m_numericValue;
		private string m_unitValue;
		private bool m_nullValue = true;

		public SizeDesignSystemOptionValue(SizeCfgProperty parent, string optionName, string optionValueName) : base(parent, optionName, optionValueName)
		{ }

		public string DecimalValueString
		{
			get { return DecimalValue.ToString(SizeCfgProperty.NumberFormat); }
		}

		public override string Value
		{
			get
			{
				InitValue();
				// For example, 12.5 with unit px returns "12.5px"; an empty parsed input returns
				// null.
				if (!m_nullValue)
					return DecimalValueString + Unit;
				else
					return null;
			}
			set
			{
				ParseValue(value);
			}
		}

		public string Unit
		{
			get
			{
				InitValue();
				return m_unitValue;
			}
			set
			{
				InitValue();
				m_unitValue = value;
				m_nullValue = false;
			}
		}

		/// <summary>
		/// Parses OldValue lazily on first access, before any field is read or set.
		/// </summary>
		private void InitValue()
		{
			if (!m_valuesLoaded)
				ParseValue(this.OldValue);
		}

		private void ParseValue(string value)
		{
			// CfgProperty.ParseValue also writes the inherited Important flag. The outputs of
			// ValidValue are stored whatever it returns, so "12" stores 12 with an empty unit, and
			// unmatched text stores 0.
			string numericVal = CfgProperty.ParseValue(value, out Important);
			SizeCfgProperty.ValidValue(numericVal, out m_numericValue, out m_unitValue);
			m_nullValue = string.IsNullOrEmpty(numericVal);
			m_valuesLoaded = true;
		}

		public decimal DecimalValue
		{
			get
			{
				InitValue();
				return m_numericValue;
			}
			set
			{
				InitValue();
				m_numericValue = value;
				m_nullValue = false;
			}
		}
	}
}
