/*
 * Defines size config properties for the CSS padding of each side, plus a vertical one that
 * spreads a single value to top and bottom. The four side classes only name their CSS property.
 * PaddingVerticalCfgProperty keeps its own top and bottom instances and routes Value and OldValue
 * through them, so both hold the same value when set through it.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class PaddingTopCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get
			{
				return CfgPropertyTypes.PaddingTop;
			}
		}

		public override string CssPropertyName
		{
			get
			{
				return "padding-top";
			}
		}
	}

	public class PaddingRightCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get
			{
				return CfgPropertyTypes.PaddingRight;
			}
		}

		public override string CssPropertyName
		{
			get
			{
				return "padding-right";
			}
		}
	}

	public class PaddingBottomCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get
			{
				return CfgPropertyTypes.PaddingBottom;
			}
		}

		public override string CssPropertyName
		{
			get
			{
				return "padding-bottom";
			}
		}
	}

	public class PaddingLeftCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get
			{
				return CfgPropertyTypes.PaddingLeft;
			}
		}

		public override string CssPropertyName
		{
			get
			{
				return "padding-left";
			}
		}
	}

	public class PaddingVerticalCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get
			{
				return CfgPropertyTypes.PaddingVertical;
			}
		}

		/// <summary>
		/// Private instances owned by this property; SameValueProperties returns these same two on
		/// every read, so values written through it persist.
		/// </summary>
		private PaddingTopCfgProperty paddingTopProperty = new PaddingTopCfgProperty();
		private PaddingBottomCfgProperty paddingBottomProperty = new PaddingBottomCfgProperty();

		public override CfgProperty[] SameValueProperties
		{
			get
			{
				return new CfgProperty[] { paddingTopProperty, paddingBottomProperty };
			}
		}

		public override string CssPropertyName
		{
			get
			{
				// Reports the top padding's name, "padding-top", because the vertical property has
				// no CSS name of its own.
				return SameValueProperties[0].CssPropertyName;
			}
		}

		public override string Value
		{
			get
			{
				// Reads from the top instance only; the two match as long as every write goes
				// through this setter.
				return SameValueProperties[0].Value;
			}
			set
			{
				// Setting "8px" writes "8px" to both top and bottom.
				foreach (CfgProperty prop in SameValueProperties)
				{
					prop.Value = value;
				}
			}
		}
		/// <summary>
		/// The old value follows the same rule: it is read from top and written to both.
		/// </summary>
		public override string OldValue
		{
			get
			{
				return SameValueProperties[0].OldValue;
			}
			set
			{
				foreach (CfgProperty prop in SameValueProperties)
				{
					prop.OldValue = value;
				}
			}
		}

	}
}
