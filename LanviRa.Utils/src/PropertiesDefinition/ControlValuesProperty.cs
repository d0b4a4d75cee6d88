/*
 * Singleton property whose value is a CT_GXTXVAL_type. Its static PropertyDefinition returns the
 * instance's Definition as a PropDefinition.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;

namespace LanviRa.Utils.PropertiesDefinition
{
	public class ControlValuesProperty : Property<CT_GXTXVAL_type>
	{
		public static ControlValuesProperty Instance { get; private set; } = new ControlValuesProperty();

		public static PropDefinition PropertyDefinition
			=> (PropDefinition)Instance.Definition;
	}
}
