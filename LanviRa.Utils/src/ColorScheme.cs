/*
 * Holds a named color scheme read from XML and turns its raw colors into a resolved list that
 * pairs each theme color definition with a scheme color. Colors builds that list on first access
 * and caches it, so ColorsDefinition must be set before the first read; later changes to it are
 * not picked up. Missing colors and variants are filled from the definitions' defaults, and each
 * default points at another scheme color by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

using DesignSystemOptions.Definitions;
using LanviRa.Utils.DesignSystemCfg;

namespace LanviRa.Utils
{
	public class ColorScheme
	{
		public ColorScheme()
		{
			readColors = new List<SchemeColor>();
		}

		[XmlAttribute("name")]
		public string Name;

		[Browsable(false)]
		[XmlAttribute("htmlColor")]
		public string readHtmlColor;

		List<ThemeColor> colors;

		[XmlIgnore]
		public List<ThemeColor> ColorsDefinition { get => colors; set => colors = value; }

		[XmlIgnore]
		public string HtmlColor
		{
			get
			{
				// Uses the htmlColor attribute when present; otherwise it reads the first resolved
				// color, which triggers the full Colors resolution.
				return readHtmlColor ?? Colors[0].HtmlColorString();
			}
		}

		[XmlArray("colors")]
		[XmlArrayItem("color")]
		[Browsable(false)]
		public List<SchemeColor> readColors;

		[XmlIgnore]
		List<SchemeColor> m_Colors;

		[XmlIgnore]
		public List<SchemeColor> Colors
		{
			get
			{
				if (m_Colors == null)
				{
					// to ensure backwards compatibility.
					foreach (SchemeColor scheme in readColors)
					{
						// Legacy entries store one color directly, so it becomes the Light variant
						// unless one already exists. It is then cleared so a later build does not
						// add it again, which changes the readColors entries in place.
						if (scheme.readHtmlColorString != null)
						{
							if (scheme.GetVariant(ColorVariant.Light) == null)
							{
								scheme.ColorVariants.Add(new SchemeColor.ColorVariant()
								{
									Name = ColorVariant.Light,
									HtmlColor = scheme.readHtmlColorString
								});
							}
							scheme.readHtmlColorString = null;
						}
					}

					m_Colors = new List<SchemeColor>();
					// If no definitions are set at first access, an empty list is cached and
					// returned from then on.
					if (ColorsDefinition != null)
					{
						foreach (ThemeColor colorDefinition in ColorsDefinition)
						{
							// find color in color scheme
							SchemeColor schemeColor = readColors.Find(x => Strings.EqualsIgnoreCase(x.Name, colorDefinition.Name));
							// A definition absent from the scheme is built from its defaults,
							// cloned so the shared definitions stay unchanged. Without defaults it
							// is reported and left out of the result.
							if (schemeColor == null)
							{
								if (colorDefinition.ColorDefaults == null || colorDefinition.ColorDefaults.Count < 1)
								{
									TALTALINOutput.InternalError("Color '" + colorDefinition.Name + "' is not defined in color scheme '" + this.Name + "' and no defaults where specified.");
									continue;
								}
								schemeColor = new SchemeColor() { Name = colorDefinition.Name };
								schemeColor.ColorDefaults = new List<ColorDefault>(colorDefinition.ColorDefaults.Select(x => x.Clone()));
							}
							// check for missing variants when we have default variants
							if (schemeColor.ColorDefaults != null)
							{
								// For example, if only a Light default exists, every other option
								// value gets a clone of the default default relabelled with that
								// variant, when there is one.
								foreach (string variant in ColorVariant.OptionValues)
								{
									ColorDefault colorDefault = schemeColor.GetColorDefault(variant);
									if (colorDefault == null)
									{
										colorDefault = schemeColor.GetDefaultColorDefault()?.Clone();
										if (colorDefault == null)
											continue;
										colorDefault.ColorVariant = variant;
										schemeColor.ColorDefaults.Add(colorDefault);
									}
								}

								// Each default names another scheme color, and that color's HTML
								// value for the same variant becomes this color's variant. An
								// unknown name is reported and skipped.
								foreach (ColorDefault @default in schemeColor.ColorDefaults)
								{
									// found default
									SchemeColor defaultSchemeColor = readColors.Find(x => Strings.EqualsIgnoreCase(x.Name, @default.ColorName));
									if (defaultSchemeColor == null)
									{
										TALTALINOutput.InternalError("Color '" + @default.ColorName + "' is not defined in color scheme '" + this.Name + "'. Referenced as a default color for '" + schemeColor.Name + "'.");
										continue;
									}
									schemeColor.ColorVariants.Add(new SchemeColor.ColorVariant()
									{
										Name = @default.ColorVariant,
										HtmlColor = defaultSchemeColor.HtmlColorString(@default.ColorVariant)
									});
								}
							}
							AddMissingVariants(schemeColor);

							m_Colors.Add(schemeColor);
						}
					}
				}
				return m_Colors;
			}
		}

		public SchemeColor GetSchemeColor(string colorName)
		{
			return Colors.FirstOrDefault(x => Strings.EqualsIgnoreCase(x.Name, colorName));
		}

		public SchemeColor.ColorVariant GetSchemeColorVariant(string colorName, string variant)
		{
			SchemeColor color = GetSchemeColor(colorName);
			if (color == null)
				return null;
			return color.GetVariant(variant);
		}

		/// <summary>
		/// For each option value without a variant, a clone of the default variant is added under
		/// that name. If there is no default variant, the variant stays missing.
		/// </summary>
		void AddMissingVariants(SchemeColor schemeColor)
		{
			foreach (string variant in ColorVariant.OptionValues)
			{
				SchemeColor.ColorVariant odpVariant = schemeColor.GetVariant(variant);
				if (odpVariant == null)
				{
					odpVariant = schemeColor.GetDefaultVariant()?.Clone();
					if (odpVariant == null)
						continue;
					odpVariant.Name = variant;
					schemeColor.ColorVariants.Add(odpVariant);
				}
			}
		}

		public ColorScheme Clone()
		{
			// The clone shares the same readColors list but gets deep copies of the resolved
			// colors. Reading Colors here forces resolution first.
			return new ColorScheme() { Name = Name,
				readColors = readColors,
				m_Colors = new List<SchemeColor>(Colors.Select(x => x.Clone())) };
		}

		public override string ToString()
		{
			return Name;
		}

	}
}
