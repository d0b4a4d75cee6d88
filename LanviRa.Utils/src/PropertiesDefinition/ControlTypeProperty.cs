/*
 * Singleton property typed by ControlType_Enum. The PropertyDefinition cast throws if Definition
 * is of another type.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Properties.ATT;

namespace LanviRa.Utils.PropertiesDefinition
{
	public class ControlTypeProperty : Property<ControlType_Enum>
	{
		public static ControlTypeProperty Instance { get; private set; } = new ControlTypeProperty();

		public static PropDefinition PropertyDefinition
			=> (PropDefinition)Instance.Definition;
	}
}
