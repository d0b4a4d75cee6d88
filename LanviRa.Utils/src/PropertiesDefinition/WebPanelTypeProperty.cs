/*
 * Shares one property holding a web panel Type_Enum value and exposes it and its definition
 * through static accessors.
 */
using System.Runtime.CompilerServices;

using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class WebPanelTypeProperty : Property<Jalnora.Genexus.Common.Properties.WBP.Type_Enum>
    {

        public static WebPanelTypeProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)] get { return WebPanelTypeProperty.instance; } [MethodImpl(MethodImplOptions.NoInlining)] private set { WebPanelTypeProperty.instance = value; } }

        public static PropDefinition PropertyDefinition { [MethodImpl(MethodImplOptions.NoInlining)] get {
            return WebPanelTypeProperty.instance.Definition;
        } }

        /// <summary>
        /// Created at type initialization, so Instance and PropertyDefinition have an object to
        /// read on first use.
        /// </summary>
        static WebPanelTypeProperty instance = new WebPanelTypeProperty();
    }
}
