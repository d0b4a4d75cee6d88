/*
 * Singleton string-valued property. PropertyDefinition exposes its Definition cast to
 * PropDefinition.
 */
using Jalnora.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
	public class ColorSchemeProperty : Property<string>
	{
		public static ColorSchemeProperty Instance { get; private set; } = new ColorSchemeProperty();

		public static PropDefinition PropertyDefinition
			=> (PropDefinition)Instance.Definition;
	}
}
