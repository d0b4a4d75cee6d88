/*
 * Singleton property that holds an object reference, stored under the key idColorPalette with the
 * theme's color-palette display name. The private constructor leaves Instance as the only one.
 */
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;

namespace LanviRa.Utils.PropertiesDefinition
{
	public class ColorPaletteProperty : KBObjectReferenceProperty
	{
		public static ColorPaletteProperty Instance { get; private set; } = new ColorPaletteProperty();

		public static PropDefinition PropertyDefinition
			=> (PropDefinition)Instance.Definition;

		private ColorPaletteProperty()
			: base("idColorPalette", Jalnora.Genexus.Common.Properties.Theme.ColorPalette_DisplayName) { }
	}
}
