/*
 * Builds design-system option data: a color variant option with values light and dark, plus a
 * placeholder "no-options" definition whose only value is "none". Definitions holds one Definition
 * instance per option, giving its name and allowed values. The static constructor reads those
 * instances to prebuild listener option lists for the light and dark schemes, plus an empty list.
 * GetDesignSystemOptions turns an ActiveOptions struct into name/value pairs.
 * GetDefaultDesignSystemOptions does the same for a default that selects light.
 */
using System;
using System.Collections.Generic;
using Genexus.Design.Grammars;

namespace LanviRa.Utils
{
    public static class DesignSystemOptions
    {
        /// <summary>
        /// Nullable so the default can be created lazily on first read of DefaultOptions; it stays
        /// null until then.
        /// </summary>
        private static ActiveOptions? m_DefaultOptions;
        public static readonly List<DesignTokensListenerImpl.Option> Empty;
        public static readonly List<DesignTokensListenerImpl.Option> LightColorScheme;
        public static readonly List<DesignTokensListenerImpl.Option> DarkColorScheme;

        /// <summary>
        /// Each scheme list holds a single option named "color-variant" whose value is "light" or
        /// "dark", taken from Definitions.ColorVariant.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static DesignSystemOptions()
        {
            Empty = new List<DesignTokensListenerImpl.Option>();
            LightColorScheme = new List<DesignTokensListenerImpl.Option>
            {
                new DesignTokensListenerImpl.Option() { Name = DesignSystemOptions.Definitions.ColorVariant.OptionName, Value = DesignSystemOptions.Definitions.ColorVariant.Light }
            };
            DarkColorScheme = new List<DesignTokensListenerImpl.Option>
            {
                new DesignTokensListenerImpl.Option() { Name = DesignSystemOptions.Definitions.ColorVariant.OptionName, Value = DesignSystemOptions.Definitions.ColorVariant.Dark }
            };
        }

        /// <summary>
        /// Builds the struct with ColorVariant "light" on the first call and caches it; each read
        /// returns a copy, so a caller cannot change the cached default.
        /// </summary>
        private static ActiveOptions DefaultOptions
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => (m_DefaultOptions ?? (m_DefaultOptions = new ActiveOptions() { ColorVariant = DesignSystemOptions.Definitions.ColorVariant.Light })).Value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<Value> GetDefaultDesignSystemOptions()
        {
            return GetDesignSystemOptions(DefaultOptions);
        }

        /// <summary>
        /// Emits one Value per set option; only ColorVariant exists, so the result has zero or one
        /// entries. A default(ActiveOptions) gives an empty list, while "dark" gives
        /// [("color-variant", "dark")]. The value is not checked against the Definition's allowed
        /// values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<Value> GetDesignSystemOptions(ActiveOptions activeOptions)
        {
            List<Value> options = new List<Value>();
            if (activeOptions.ColorVariant != null)
            {
                options.Add(new Value(DesignSystemOptions.Definitions.ColorVariant.OptionName, activeOptions.ColorVariant));
            }
            return options;
        }

        /// <summary>
        /// A null ColorVariant means the option is unset and is left out of GetDesignSystemOptions.
        /// </summary>
        public struct ActiveOptions
        {
            public string ColorVariant;
        }

        public class Definition
        {
            public readonly string OptionName;
            public List<string> OptionValues;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Definition(string optionName, List<string> optionValues)
            {
                OptionName = optionName;
                // Copies the given list, so later changes to the caller's list do not alter the
                // allowed values.
                OptionValues = new List<string>(optionValues);
            }

            /// <summary>
            /// List.Contains uses case-sensitive string equality, so "Light" is rejected for a
            /// definition holding "light".
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool IsValidColorVariant(string colorVariant)
            {
                return OptionValues.Contains(colorVariant);
            }
        }

        /// <summary>
        /// An immutable pair of option name and selected value.
        /// </summary>
        public class Value
        {
            public readonly string OptionName;
            public readonly string OptionValueName;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Value(string optionName, string optionValueName)
            {
                OptionName = optionName;
                OptionValueName = optionValueName;
            }
        }

        /// <summary>
        /// These instances are shared, and DesignSystemOptions' static constructor reads
        /// ColorVariant.
        /// </summary>
        public static class Definitions
        {
            public static EmptyOptionsDefinition EmptyOptions = new EmptyOptionsDefinition();
            public static ColorVariantDefinition ColorVariant = new ColorVariantDefinition();

            public class EmptyOptionsDefinition : Definition
            {
                /// <summary>
                /// Static, so it is initialized before the constructor passes it to the base class
                /// as the single allowed value.
                /// </summary>
                private static string m_None = "none";
                public string None => m_None;

                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                public EmptyOptionsDefinition() : base("no-options", new List<string> { m_None })
                {

                }
            }

            public class ColorVariantDefinition : Definition
            {
                private static string m_Light = "light";
                private static string m_Dark = "dark";
                public string Light => m_Light;
                public string Dark => m_Dark;

                /// <summary>
                /// Registers "color-variant" with the allowed values "light" and "dark", in that
                /// order.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                public ColorVariantDefinition() : base("color-variant", new List<string> { m_Light, m_Dark })
                {

                }
            }
        }
    }
}
