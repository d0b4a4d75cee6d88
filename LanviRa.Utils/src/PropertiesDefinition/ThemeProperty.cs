/*
 * Defines a single shared object-reference property named "Theme", labelled by
 * WBP.Theme_DisplayName, and exposes it and its definition statically.
 */
using System.Runtime.CompilerServices;

using Jalnora.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class ThemeProperty : KBObjectReferenceProperty
    {        
        public static ThemeProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)] get { return ThemeProperty.instance; } [MethodImpl(MethodImplOptions.NoInlining)] private set { ThemeProperty.instance = value; } }

        public static PropDefinition PropertyDefinition { [MethodImpl(MethodImplOptions.NoInlining)] get {
            return ThemeProperty.instance.Definition;
        } }


        /// <summary>
        /// The private constructor means only the static field below creates an instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ThemeProperty()
            : base("Theme", Jalnora.Genexus.Common.Properties.WBP.Theme_DisplayName)
        {
        }

        /// <summary>
        /// The initializer runs at type initialization, before the accessors above are first used,
        /// even though it sits after them.
        /// </summary>
        static ThemeProperty instance = new ThemeProperty();
    }
}
