/*
 * Keeps one shared boolean property and offers SetMain, which marks a property bag as the main
 * object.
 */
using System.Runtime.CompilerServices;

using Jalnora.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition {
    public class MainObjectProperty : Property<bool>
    {
        /// <summary>
        /// The field initializer runs at type initialization, so Instance is ready before first
        /// use.
        /// </summary>
        private static MainObjectProperty instance = new MainObjectProperty();

        public static MainObjectProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)] get {
            return MainObjectProperty.instance;
        } }

        public static PropDefinition PropertyDefinition { [MethodImpl(MethodImplOptions.NoInlining)] get {
            return MainObjectProperty.instance.Definition;
        } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetMain(IPropertyBag kbobject)
        {
            // SetMain reads first and writes only when the flag is false, so a bag already marked
            // main gets no repeated SetValue call.
            if (!MainObjectProperty.Instance.GetValue(kbobject))
            {
                MainObjectProperty.Instance.SetValue(kbobject, true);
            }
        }
    }
}
