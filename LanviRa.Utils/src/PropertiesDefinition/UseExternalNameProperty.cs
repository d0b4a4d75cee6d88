/*
 * Exposes one shared boolean property whose read is overridden to compare the stored text with
 * "yes", so only that word, in any letter case, counts as true.
 */
using System.Runtime.CompilerServices;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;

namespace LanviRa.Utils.PropertiesDefinition
{
    /// <summary>
    /// The value is read as text, not as a stored bool.
    /// </summary>
    public class UseExternalNameProperty : Property<bool>
    {
        public static UseExternalNameProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)] get { return UseExternalNameProperty.instance; } [MethodImpl(MethodImplOptions.NoInlining)] private set { UseExternalNameProperty.instance = value; } }

        public static PropDefinition PropertyDefinition { [MethodImpl(MethodImplOptions.NoInlining)] get {
            return UseExternalNameProperty.instance.Definition;
        } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetValue(IPropertyBag kbobject)
        {
            // The case-insensitive match means "Yes" or "YES" give true, and any other text gives
            // false.
            return Strings.EqualsIgnoreCase(kbobject.GetPropertyValue<string>(Name), "yes");
        }

        /// <summary>
        /// Shared instance behind both Instance and PropertyDefinition.
        /// </summary>
        static UseExternalNameProperty instance = new UseExternalNameProperty();
    }
}
