/*
 * Holds one shared string property, reachable only through Instance. Its readonly field is set
 * once at type initialization.
 */
using System.Runtime.CompilerServices;

using Jalnora.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class VersionSettingsProperty : Property<string>
    {
        public static VersionSettingsProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)] get { return VersionSettingsProperty.instance; } }

        private static readonly VersionSettingsProperty instance = new VersionSettingsProperty();
    }
}
