/*
 * Groups five font settings (family, size, style, weight and text transform) into one composite
 * config property. It has no CSS name of its own, so the parts are exposed through Components.
 * ToString and Clone walk the same five fields in the same order.
 */
using System;
using System.Linq;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class FontCfgProperty : CfgProperty
	{
		public FontFamilyCfgProperty Family;
		public FontSizeCfgProperty Size;
		public FontStyleCfgProperty Style;
		public FontWeightCfgProperty Weight;
		public TextTransformCfgProperty TextTransform;

		public override CfgPropertyTypes Type
		{
			get
			{
				return CfgPropertyTypes.Font;
			}
		}
		public override string CssPropertyName
		{
			get
			{
				// Null because the composite maps to no single CSS property; each component
				// carries its own name.
				return null;
			}
		}

		protected override CfgProperty[] Components
		{
			get
			{
				return new CfgProperty[] { Family, Size, Style, Weight, TextTransform };
			}
		}

		public override string ToString()
		{
			// Joins the five component values with commas in fixed order, e.g.
			// "Arial,12px,italic,bold,uppercase"; all five fields must be set before this is
			// called.
			return string.Concat(Family.Value, ",", Size.Value, ",", Style.Value, ",", Weight.Value, ",", TextTransform.Value);
		}

		public override CfgProperty Clone()
		{
			// Each component is cloned and reassigned, so the copy holds its own component objects
			// rather than the ones base.Clone returned.
			FontCfgProperty aux = (FontCfgProperty)base.Clone();
			aux.Family = (FontFamilyCfgProperty)Family.Clone();
			aux.Size = (FontSizeCfgProperty)Size.Clone();
			aux.Style = (FontStyleCfgProperty)Style.Clone();
			aux.Weight = (FontWeightCfgProperty)Weight.Clone();
			aux.TextTransform = (TextTransformCfgProperty)TextTransform.Clone();		
			
			return aux;
		}
	}
}
