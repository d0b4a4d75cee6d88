using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using LanviRa.Utils;

namespace LanviRa.Utils
{
    /// <summary>
    /// Represents a color in the Design System.
    /// </summary>
    public class SchemeColor
    {
        [XmlAttribute("name")]
        public string Name;
        [XmlAttribute("htmlColor")]
        [System.ComponentModel.Browsable(false)]
        public string readHtmlColorString;

        /// <summary>
        /// Color variants (such as Light, Dark, etc).
        /// </summary>
        [XmlArrayItem("color-variant"), XmlArray("color-variants")]
        public List<ColorVariant> ColorVariants = new List<ColorVariant>();

        /// <summary>
        /// Default colors (for accessibility):
        /// </summary>
        [XmlIgnore()]
        public List<DesignSystemCfg.ColorDefault> ColorDefaults;


        /// <summary>
        /// HTML string representation for this color.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string HtmlColorString()
        {
            // The raw htmlColor attribute wins over every variant; only when it is absent does
            // this fall back to the light, first or newly created variant.
            return readHtmlColorString ?? GetDefaultVariant()?.HtmlColor;
        }

        /// <summary>
        /// HTML string representation for the given variant.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string HtmlColorString(string variant)
        {
            // An unknown variant name falls back to the color's own HTML string rather than
            // returning null.
            return GetVariant(variant)?.HtmlColor ?? HtmlColorString();
        }

        /// <summary>
        /// Returns the colorDefault for the color variant.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DesignSystemCfg.ColorDefault GetColorDefault(string variant)
        {
            // Returns null when ColorDefaults was never set, since it is not read from XML and
            // stays null unless assigned in code.
            return ColorDefaults?.Find(x => Strings.EqualsIgnoreCase(x.ColorVariant, variant));
        }

        /// <summary>
        /// Returns the default colorDefault for the color.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DesignSystemCfg.ColorDefault GetDefaultColorDefault()
        {
            // Unlike GetColorDefault, this throws if ColorDefaults is null or empty, because
            // First() has no fallback.
            return GetColorDefault(DesignSystemOptions.Definitions.ColorVariant.Light) ?? ColorDefaults.First();
        }

        /// <summary>
        /// Returns the ColorVariant with variant or null if the variant was not found.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ColorVariant GetVariant(string variant)
        {
            // Name matching ignores case, so "Dark" and "dark" find the same variant; with
            // duplicates the first match wins.
            return ColorVariants.Find(x => Strings.EqualsIgnoreCase(x.Name, variant));
        }

        /// <summary>
        /// Returns the default variant from the list (the first one or a new default ColorVariant).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ColorVariant GetDefaultVariant()
        {
            // This always returns a variant, but on an empty list it adds one to ColorVariants as
            // a side effect.
            return GetVariant(DesignSystemOptions.Definitions.ColorVariant.Light) ?? ColorVariants.FirstOrDefault() ?? CreateDefaultVariant();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ColorVariant CreateDefaultVariant()
        {
            // The created variant has no HtmlColor, so HtmlColorString() still yields null for a
            // color with no attribute and no variants.
            ColorVariant colorVariant = new ColorVariant() { Name = DesignSystemOptions.Definitions.ColorVariant.Light };
            ColorVariants.Add(colorVariant);
            return colorVariant;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ToString()
        {
            return Name + ":" + HtmlColorString();
        }

        /// <summary>
        /// Returns a clone of this object (cloned ColorVariants as well).
        /// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SchemeColor Clone()
        {
            // The variants are copied one by one so that editing the clone's list or its entries
            // leaves this instance untouched.
            SchemeColor clone = new SchemeColor()
            {
                readHtmlColorString = readHtmlColorString,
                ColorVariants = new List<ColorVariant>(ColorVariants.Select(x => (ColorVariant) x.Clone())),
                Name = Name
            };
            // A null ColorDefaults stays null in the clone instead of becoming an empty list.
            if (ColorDefaults != null)
            {
                clone.ColorDefaults = new List<DesignSystemCfg.ColorDefault>(ColorDefaults.Select(x => (DesignSystemCfg.ColorDefault)x.Clone()));
            }
            return clone;
        }
        public class ColorVariant
        {
            [XmlAttribute("name")]
            public string Name;

            [XmlAttribute("htmlColor")]
            public string HtmlColor;

            /// <summary>
            /// A shallow copy is enough here because both fields are immutable strings.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public ColorVariant Clone() => (ColorVariant)this.MemberwiseClone();

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override string ToString()
            {
                return Name + ":" + HtmlColor;
            }
        }
    }
}
