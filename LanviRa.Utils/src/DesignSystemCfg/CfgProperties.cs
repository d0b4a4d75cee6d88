/*
 * Defines a composite field-border setting with three choices, Underline, Rectangle and None, each
 * of which stands for values of four border-side and four padding sub-properties. Picking a
 * variant goes through FieldBordersDesignSystemOptionValue, whose Value setter writes those
 * sub-properties. InitializeCfgProperty works the other way and infers the variant from the loaded
 * border values. The border sides share the two-choice ItemBorder combo.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
	using System;
	using System.Drawing;

	using Jalnora.Common.Properties;
	using Jalnora.Genexus.Common.Helpers;
	using Jalnora.Genexus.Common.Images;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Genexus.Common.Objects.Patterns.ExtensionsSupport.RichConfiguration;
	using Jalnora.Genexus.Common.Resources;
	using Jalnora.Genexus.Common.Strategies;

	public class FieldBordersCfgProperty : ComboCfgProperty
	{
		/// <summary>
		/// A new array is built on each access. The entries are the enum member names, so a stored
		/// value parses straight back with Enum.TryParse in the option value setter.
		/// </summary>
		private static string[] m_values => new string[] { variants.Underline.ToString(), variants.Rectangle.ToString(), variants.None.ToString() };

		/// <summary>
		/// Display labels, matched to m_values by index.
		/// </summary>
		private static string[] m_descriptions => new string[] { "Underline", "Rectangle", "None" };

		public override CfgPropertyTypes Type => CfgPropertyTypes.FieldBorders;

		protected override DesignSystemOption GetDesignSystemOption()
		{
			return new FieldBordersDesignSystemOption(this);
		}

		protected override string[] ItemValues => (string[])m_values;

		protected override string[] ItemDescriptions => (string[])m_descriptions;

		public override bool EmptyItem => false;

		public override string CssPropertyName => null;

		/// <summary>
		/// Numbering starts at 1, so Underline is 1, Rectangle 2 and None 3. Enum.TryParse also
		/// accepts these numbers given as strings.
		/// </summary>
		internal enum variants {
			Underline = 1,
			Rectangle,
			None
		};

		public override void InitializeCfgProperty(StyleObject styleObject, SizableItem item)
		{
			base.InitializeCfgProperty(styleObject, item);
			variants v;
			// Only bottom and left are checked, and each variant the setter writes reads back as
			// itself. Rectangle sets all sides solid, so bottom and left are solid. None sets
			// bottom to none. Underline sets bottom solid and left none, which falls through to
			// the last branch.
			if (BorderBottom.Value == ItemBorder.Border1pxSolid && BorderLeft.Value == ItemBorder.Border1pxSolid)
			{
				v = variants.Rectangle;
			}
			else if (BorderBottom.Value == ItemBorder.BorderNone)
			{
				v = variants.None;
			}
			else
			{
				v = variants.Underline;
			}
			this.Value = v.ToString();
		}

		public BorderTopCfgProperty BorderTop;
		public BorderRightCfgProperty BorderRight;
		public BorderBottomCfgProperty BorderBottom;
		public BorderLeftCfgProperty BorderLeft;
		public PaddingTopCfgProperty TopPadding;
		public PaddingRightCfgProperty RightPadding;
		public PaddingBottomCfgProperty BottomPadding;
		public PaddingLeftCfgProperty LeftPadding;
		/// <summary>
		/// Cached on the first read of Components, in the order top, right, bottom and left
		/// borders, then the paddings in the same side order.
		/// </summary>
		private CfgProperty[] m_components;
		protected override CfgProperty[] Components
		{
			get
			{
				if (m_components == null)
				{
					m_components = new CfgProperty[] { BorderTop, BorderRight, BorderBottom, BorderLeft, TopPadding,
						RightPadding, BottomPadding, LeftPadding };
				}
				return m_components;
			}
		}

		/// <summary>
		/// The copy gets its own clones of the four border sub-properties, so setting its borders
		/// does not touch this instance's border objects.
		/// </summary>
		public override CfgProperty Clone()
		{
			FieldBordersCfgProperty c = (FieldBordersCfgProperty)base.Clone();
			c.BorderTop = (BorderTopCfgProperty)BorderTop.Clone();
			c.BorderRight = (BorderRightCfgProperty)BorderRight.Clone();
			c.BorderBottom = (BorderBottomCfgProperty)BorderBottom.Clone();
			c.BorderLeft = (BorderLeftCfgProperty)BorderLeft.Clone();
			return c;
		}
	}

	public class FieldBordersDesignSystemOption : CfgProperty.DesignSystemOption
	{
		public FieldBordersDesignSystemOption(FieldBordersCfgProperty parent) : base(parent)
		{
		}

		public override CfgProperty.DesignSystemOptionValue DesignSystemOptionValue(CfgProperty parent, string name, string value)
		{
			return new FieldBordersDesignSystemOptionValue((FieldBordersCfgProperty)parent, name, value);
		}
	}

	public class FieldBordersDesignSystemOptionValue : CfgProperty.DesignSystemOptionValue
	{
		public FieldBordersDesignSystemOptionValue(FieldBordersCfgProperty parent, string optionName, string optionValueName) : base(parent, optionName, optionValueName)
		{
		}

		public override string Value
		{
			get
			{
				return base.Value;
			}
			set
			{
				FieldBordersCfgProperty fb = (FieldBordersCfgProperty)Parent;
				FieldBordersCfgProperty.variants v;
				// Input that fails to parse falls back to Underline for the sub-properties, though
				// base.Value still receives the original string. That includes null and a
				// differently cased name such as "rectangle". A numeric string also parses: "2"
				// selects Rectangle, while "7" matches no case and leaves the sub-properties
				// unchanged.
				if (!Enum.TryParse(value, out v))
				{
					v = FieldBordersCfgProperty.variants.Underline;
				}
				switch (v)
				{
				// Underline has a thin bottom border only, and all paddings are 0px.
				case FieldBordersCfgProperty.variants.Underline:
					fb.BorderBottom.Value = ItemBorder.Border1pxSolid;
					fb.BorderTop.Value = ItemBorder.BorderNone;
					fb.BorderLeft.Value = ItemBorder.BorderNone;
					fb.BorderRight.Value = ItemBorder.BorderNone;
					fb.BottomPadding.Value = "0px";
					fb.TopPadding.Value = "0px";
					fb.LeftPadding.Value = "0px";
					fb.RightPadding.Value = "0px";
					break;
				case FieldBordersCfgProperty.variants.Rectangle:
					fb.BorderBottom.Value = ItemBorder.Border1pxSolid;
					fb.BorderTop.Value = ItemBorder.Border1pxSolid;
					fb.BorderLeft.Value = ItemBorder.Border1pxSolid;
					fb.BorderRight.Value = ItemBorder.Border1pxSolid;
					fb.BottomPadding.Value = "5px";
					fb.TopPadding.Value = "5px";
					fb.LeftPadding.Value = "5px";
					fb.RightPadding.Value = "5px";
					break;
				// None keeps Rectangle's 5px padding and only removes the borders.
				case FieldBordersCfgProperty.variants.None:
					fb.BorderBottom.Value = ItemBorder.BorderNone;
					fb.BorderTop.Value = ItemBorder.BorderNone;
					fb.BorderLeft.Value = ItemBorder.BorderNone;
					fb.BorderRight.Value = ItemBorder.BorderNone;
					fb.BottomPadding.Value = "5px";
					fb.TopPadding.Value = "5px";
					fb.LeftPadding.Value = "5px";
					fb.RightPadding.Value = "5px";
					break;
				}
				base.Value = value;
			}
		}
	}

	/// <summary>
	/// A two-choice border value shared by all four sides. Its strings "none" and "1px solid" are
	/// the ones the field-border variants write and compare.
	/// </summary>
	public abstract class ItemBorder : ComboCfgProperty
	{
		public const string BorderNone = "none";
		public const string Border1pxSolid = "1px solid";
		private static string[] m_itemValues = { BorderNone, Border1pxSolid };
		private static string[] m_itemDescriptions = { "None", "Thin" };
		protected override string[] ItemValues => m_itemValues;
		protected override string[] ItemDescriptions => m_itemDescriptions;
	}

	public class BorderTopCfgProperty : ItemBorder
	{
		public override CfgPropertyTypes Type => CfgPropertyTypes.BorderTop;
		public override string CssPropertyName => "border-top";
	}

	public class BorderRightCfgProperty : ItemBorder
	{
		public override CfgPropertyTypes Type => CfgPropertyTypes.BorderRight;
		public override string CssPropertyName => "border-right";
	}

	public class BorderBottomCfgProperty : ItemBorder
	{
		public override CfgPropertyTypes Type => CfgPropertyTypes.BorderBottom;
		public override string CssPropertyName => "border-bottom";
	}

	public class BorderLeftCfgProperty : ItemBorder
	{
		public override CfgPropertyTypes Type => CfgPropertyTypes.BorderLeft;
		public override string CssPropertyName => "border-left";
	}
}
