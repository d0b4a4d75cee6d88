/*
 * Base for size-valued design system properties in the spacing token set. Its options are
 * SizeDesignSystemOption, and Unit reads and writes the unit of the OptionValueNone entry cast to
 * SizeDesignSystemOptionValue. Validation splits text into a decimal number and a unit from a
 * fixed list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;

using System.Xml.Serialization;

using Jalnora.Udm.Framework;
using Jalnora.Architecture.UI.Framework;

namespace LanviRa.Utils.DesignSystemCfg
{
	public abstract class SizeCfgProperty : CfgProperty
	{
		public static IEnumerable<string> AvailableUnits = new string[] { "em", "px", "vh", "vw", "%" };
		/// <summary>
		/// A fixed dot separator keeps the regex and printed values independent of the current
		/// culture.
		/// </summary>
		internal static NumberFormatInfo NumberFormat = new NumberFormatInfo { NumberDecimalSeparator = "." };

		public override string TokenSet
		{
			get { return "spacing"; }
		}

		protected override CfgProperty.DesignSystemOption GetDesignSystemOption()
		{
			return new SizeDesignSystemOption(this);
		}

		public string Unit
		{
			get { return ((SizeDesignSystemOptionValue)OptionValueNone).Unit; }
			set { ((SizeDesignSystemOptionValue)OptionValueNone).Unit = value; }
		}


		public virtual bool ValidValue(string value)
		{
			decimal number;
			string unit;
			return ValidValue(value, out number, out unit);
		}

		public static bool ValidValue(string value, out decimal number, out string unit)
		{
			number = 0;
			unit = string.Empty;
			// Null or empty counts as valid, yielding 0 and an empty unit.
			if (string.IsNullOrEmpty(value))
			{
				return true;
			}

			Match match = Regex.Match(value, "^\\s*(\\d+(?:\\" + NumberFormat.NumberDecimalSeparator + "\\d+)?)([\\w%]*?)\\s*$");
			if (match.Success)
			{
				string numberStr = match.Groups[1].Value;
				unit = match.Groups[2].Value;
				// "12.5px" yields 12.5 and "px"; "12" alone fails because the empty unit is not in
				// the list.
				return decimal.TryParse(numberStr, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number) && IsValidUnit(unit);
			}
			else
				return false;
		}

		public static bool IsValidUnit(string value)
		{
			return AvailableUnits.Contains(value);
		}
	}
}
