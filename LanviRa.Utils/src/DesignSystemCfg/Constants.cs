/*
 * Extends the shared constants with two names used by design-system configuration code.
 */
using System.Runtime.CompilerServices;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class Constants : LanviRa.Utils.Constants
    {
		public const string UniversalSearchIdentifier = "UniversalSearch";
		public const string DscTemplatesDirectory = "DesignSystemConfigurationWizard";

        [MethodImpl(MethodImplOptions.NoInlining)] public Constants() : base()
		{ }
	}
}
