/*
 * Defines an abstract color setting and six concrete ones, for text, background and each of the
 * four border sides. Each concrete class only pairs a property type value with the CSS property
 * name it writes. The abstract base supplies the shared behaviour: every color setting uses the
 * "colors" token set and varies by the color-variant option. A color is resolved by looking the
 * setting up against the currently active design-system option values.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LanviRa.Utils.GX_Blocks;

namespace LanviRa.Utils.DesignSystemCfg
{
    public abstract class ColorCfgProperty : CfgProperty
    {
        // ReSharper disable once PublicConstructorInAbstractClass
        [MethodImpl(MethodImplOptions.NoInlining)] public ColorCfgProperty(string defaultColorName) : base(defaultColorName)
        { }
		
        /// <summary>
        /// Every subclass inherits this token set, so all six color settings draw from the same
        /// "colors" set rather than one set per CSS property.
        /// </summary>
        public override string TokenSet
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return "colors"; }
        }

        /// <summary>
        /// Binding the option to the ColorVariant definition is what lets one setting yield
        /// different colors as the active variant changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] protected override DesignSystemOption GetDesignSystemOption()
        {
	        return new DesignSystemOption(this, DesignSystemOptions.Definitions.ColorVariant);
        }

        /// <summary>
        /// A null option value becomes an empty string, so callers can write the result into CSS or
        /// HTML without a null check. The result depends entirely on which entries are in the list
        /// passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public string GetHtmlColor(List<DesignSystemOptions.Value> activeDsoValues)
        {
            return GetOptionValue(activeDsoValues).Value ?? string.Empty;
        }
    }

    /// <summary>
    /// Writes the CSS "color" property, which is the foreground text color, unlike the background
    /// and border classes below.
    /// </summary>
    public class TextColorCfgProperty : ColorCfgProperty
    {
        public override CfgPropertyTypes Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return CfgPropertyTypes.TextColor; }
        }
        public override string CssPropertyName
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return "color"; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public TextColorCfgProperty(string defaultColorName) : base(defaultColorName)
        { }
    }

    public class BackgroundColorCfgProperty : ColorCfgProperty
    {
        public override CfgPropertyTypes Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return CfgPropertyTypes.BackgroundColor; }
        }
        public override string CssPropertyName
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return "background-color"; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public BackgroundColorCfgProperty(string defaultColorName) : base(defaultColorName)
        { }
    }

    /// <summary>
    /// The four border classes differ only in the side named by their type and CSS property, and
    /// each side is set on its own.
    /// </summary>
    public class BorderTopColorCfgProperty : ColorCfgProperty
    {
        public override CfgPropertyTypes Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return CfgPropertyTypes.BorderTopColor; }
        }
        public override string CssPropertyName
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return "border-top-color"; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public BorderTopColorCfgProperty(string defaultColorName) : base(defaultColorName)
        { }
    }

    public class BorderBottomColorCfgProperty : ColorCfgProperty
    {
        public override CfgPropertyTypes Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return CfgPropertyTypes.BorderBottomColor; }
        }
        public override string CssPropertyName
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return "border-bottom-color"; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public BorderBottomColorCfgProperty(string defaultColorName) : base(defaultColorName)
        { }
    }

    public class BorderLeftColorCfgProperty : ColorCfgProperty
    {
        public override CfgPropertyTypes Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return CfgPropertyTypes.BorderLeftColor; }
        }
        public override string CssPropertyName
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return "border-left-color"; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public BorderLeftColorCfgProperty(string defaultColorName) : base(defaultColorName)
        { }
    }

    /// <summary>
    /// The last border side; like the others, it adds nothing beyond its type and CSS name.
    /// </summary>
    public class BorderRightColorCfgProperty : ColorCfgProperty
    {
        public override CfgPropertyTypes Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return CfgPropertyTypes.BorderRightColor; }
        }
        public override string CssPropertyName
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return "border-right-color"; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public BorderRightColorCfgProperty(string defaultColorName) : base(defaultColorName)
        { }
    }
}
