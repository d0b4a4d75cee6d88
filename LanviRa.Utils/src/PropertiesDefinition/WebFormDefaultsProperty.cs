/*
 * Wraps the model's WebFormDefaults setting as one shared property and decides from it whether a
 * form is responsive.
 */
using System.Runtime.CompilerServices;

using Jalnora.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class WebFormDefaultsProperty : Property<Jalnora.Genexus.Common.Properties.MODEL.WebFormDefaults_Enum>
    {
        public static WebFormDefaultsProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)] get { return WebFormDefaultsProperty.instance; } [MethodImpl(MethodImplOptions.NoInlining)] private set { WebFormDefaultsProperty.instance = value; } }

        public static PropDefinition PropertyDefinition { [MethodImpl(MethodImplOptions.NoInlining)] get {
            return WebFormDefaultsProperty.instance.Definition;
        } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsResponsive(IPropertyBag properties)
        {
            // A null bag returns false without reading. Otherwise the result is true only when the
            // stored enum equals its default, the member whose underlying value is 0.
            return properties != null && WebFormDefaultsProperty.instance.GetValue(properties) == default(Jalnora.Genexus.Common.Properties.MODEL.WebFormDefaults_Enum);
        }

        private static WebFormDefaultsProperty instance = new WebFormDefaultsProperty();
    }
}
