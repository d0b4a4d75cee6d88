/*
 * Applies theme edits for a style object in two ways: it writes design-system option values into a
 * properties object, and it pushes edited colors into the theme's color palette. SetPropertyValue
 * first removes any existing entry for the property from the "customCssProperties" text. It then
 * stores the value in that text through SetCustomPropertyValue, or as a plain property, or deletes
 * it. SetColorValue only sets dirty flags, and Save reads those flags, so color edits must happen
 * before Save. GetAllColors and LoadColorReferencesFromXml each build a list of referencing styles
 * per color name.
 */
using System.Linq;
using Jalnora.Architecture.Common.Objects;

namespace LanviRa.Utils
{
	public partial class StyleObject 
	{
		public partial class ThemeStyleObject : InternalStyleObject
		{
			public static void SetPropertyValue(Jalnora.Common.Properties.PropertiesObject propertiesObject, DesignSystemCfg.CfgProperty property, DesignSystemCfg.CfgProperty.DesignSystemOptionValue optionValue, string defaultValueVariableId)
			{
				string val;
				bool flag = false;
				string text;
				System.Text.RegularExpressions.Match match;
				DesignSystemCfg.CfgProperty.DelimitOptions delimitOptions;

				val = optionValue.Id;
				// A null Id leaves val null, which later removes the property or its custom CSS
				// entry.
				if (val != null)
				{
					if (optionValue.IsDefault)
					{
						val = defaultValueVariableId;
					}
					else
					{
						delimitOptions = property.Delimit;
						// Quoted and MultiLine values are wrapped in double quotes, so an Id of
						// Arial is stored as "Arial" with the quotes.
						if (delimitOptions == DesignSystemCfg.CfgProperty.DelimitOptions.Quoted || delimitOptions == DesignSystemCfg.CfgProperty.DelimitOptions.MultiLine)
						{
							val = "\"" + optionValue.Id + "\"";
						}
						else
						{
							val = optionValue.Id;
						}
					}
				}

				text = propertiesObject.GetPropertyValue<string>("customCssProperties");
				match = FindCustomCssProperty(text, property);
				if (match.Success)
				{
					// When the match starts at a ';', one ';' is put back so the entries before
					// and after the removed one stay separated.
					if (text[match.Index] == ';')
					{
						text = text.Substring(0, match.Index) + ";" + text.Substring(match.Index + match.Length);
					}
					else
					{
						text = text.Substring(0, match.Index) + text.Substring(match.Index + match.Length);
					}
					// Records that the text was changed and must be written back even if the value
					// is stored as a plain property.
					flag = true;
				}

				// Custom CSS properties exist only inside the text; with a null val the text is
				// saved without this property.
				if (property.IsCustomCss)
				{
					SetCustomPropertyValue(propertiesObject, property, val, text);
					return;
				}

				// Important or custom values are stored only in the text, so the plain property is
				// deleted to avoid holding the value in two places.
				if (optionValue.Important || optionValue.CustomValue)
				{
					propertiesObject.DeletePropertyValue(property.Name);
					SetCustomPropertyValue(propertiesObject, property, DesignSystemCfg.CfgProperty.GetValue(val, optionValue.Important), text);
					return;
				}

				// Writes the stripped text back with no new entry, then stores the value as a
				// plain property.
				if (flag)
				{
					SetCustomPropertyValue(propertiesObject, property, null, text);
				}

				if (val != null)
				{
					propertiesObject.SetPropertyValue(property.Name, ConvertPropertyValue(propertiesObject, property.Name, val));
				}
				else
				{
					propertiesObject.DeletePropertyValue(property.Name);
				}
			}

			private static void SetCustomPropertyValue(Jalnora.Common.Properties.PropertiesObject propertiesObject, DesignSystemCfg.CfgProperty property, string actualPtyValue, string customValue)
			{
				// Puts "name:value;" in front of the remaining text; for example color, red and
				// "margin:0;" give "color:red;margin:0;".
				if (actualPtyValue != null)
				{
					propertiesObject.SetPropertyValue("customCssProperties", string.Concat(new string[]
					{
						property.Name,
						":",
						actualPtyValue,
						";",
						customValue
					}));
				}
				else if (string.IsNullOrEmpty(customValue))
				{
					// An empty remainder deletes the key instead of storing an empty string.
					propertiesObject.DeletePropertyValue("customCssProperties");
				}
				else
				{
					propertiesObject.SetPropertyValue("customCssProperties", customValue);
				}
			}

			protected override bool SetColorValue(HtmlColorMap htmlColorMap, bool resetStyle)
			{
				Jalnora.Genexus.Common.Objects.Themes.PaletteColor paletteColor;
				Jalnora.Genexus.Common.Objects.ThemeColor themeColor;
				System.Drawing.Color color;

				// Returns false without touching the palette unless the color changed or a reset
				// is forced.
				if (!resetStyle && !htmlColorMap.IsChanged)
				{
					return false;
				}

				paletteColor = this.ColorPalette.ThemeColors.PaletteColors.Find((Jalnora.Genexus.Common.Objects.Themes.PaletteColor pc) => pc.Name == htmlColorMap.Name);
				if (paletteColor != null)
				{
					paletteColor.Color = new Jalnora.Genexus.Common.Objects.Themes.CustomTypes.ColorType2(htmlColorMap.SelectedColor);
				}
				else
				{
					themeColor = Jalnora.Genexus.Common.Objects.ThemeColor.Get(Model, new QualifiedName(htmlColorMap.Name));
					if (themeColor == null)
					{
						themeColor = KBObject.Create<Jalnora.Genexus.Common.Objects.ThemeColor>(Model);
						themeColor.Name = htmlColorMap.Name;
						themeColor.Save();
					}
					paletteColor = new Jalnora.Genexus.Common.Objects.Themes.PaletteColor(themeColor.Name, themeColor.Description, new Jalnora.Genexus.Common.Objects.Themes.CustomTypes.ColorType2(htmlColorMap.SelectedColor));
					this.ColorPalette.ThemeColors.PaletteColors.Add(paletteColor);
				}
				this.ColorPalette.ThemeColors.Dirty = true;

				color = htmlColorMap.SelectedColor;
				// A style that references this color holds its own alpha, so on an alpha change
				// each referencing style property is rebuilt from its current value with the new
				// alpha.
				if (color.A != htmlColorMap.StoredColor.A)
				{
					foreach (System.ValueTuple<string, Jalnora.Genexus.Common.Objects.Themes.ThemeStyle, string> item in LanviRa.Utils.ThemesManagement.Helpers.GetColorReferences(this.Theme).Where(x => x.Item1 == htmlColorMap.Name))
					{
						Jalnora.Genexus.Common.Objects.Themes.ThemeStyle style = item.Item2;
						string propertyName = item.Item3;
						style.SetPropertyValue(propertyName, new Jalnora.Genexus.Common.Objects.Themes.CustomTypes.ColorType2(style.GetPropertyValue<Jalnora.Genexus.Common.Objects.Themes.CustomTypes.ColorType2>(propertyName), color.A));
						this.Theme.ThemeStyles.Dirty = true;
					}
				}

				TALTALINOutput.Message("Color " + htmlColorMap.Name + " changed (" + htmlColorMap.State.StoredHtmlColor + "->" + htmlColorMap.State.SelectedHtmlColor + ").", null);
				return true;
			}

			private void LoadColorReferencesFromXml()
			{
				foreach (LanviRa.Utils.Preview.PreviewColor previewColor in LanviRa.Utils.Preview.StaticMaps.PreviewStaticMaps.Instance.Colors)
				{
					// Every preview color gets a list, even if none of its referrers belong to
					// this theme.
					if (!this.CachedColorsXref.ContainsKey(previewColor.Name))
					{
						this.CachedColorsXref[previewColor.Name] = new System.Collections.Generic.List<ColorReference>();
					}
					foreach (LanviRa.Utils.Preview.ReferrerClass referrer in previewColor.ReferrerClasses.Where(x => x.ThemeName == this.Theme.QualifiedNameString))
					{
						ColorReference colorReference = new ColorReference(referrer.Name, referrer.PropertyName);
						// Duplicate references are skipped, using ColorReference equality.
						if (!this.CachedColorsXref[previewColor.Name].Contains(colorReference))
						{
							this.CachedColorsXref[previewColor.Name].Add(colorReference);
						}
					}
				}
			}

			private static void GetStyleSelector((string Name, Jalnora.Genexus.Common.Objects.Themes.ThemeStyle Style, string Property) item, out string selector, out DesignSystemCfg.CssSelectorTypes selectorType)
			{
				selector = item.Style.Name;
				selectorType = (item.Style is Jalnora.Genexus.Common.Objects.Themes.ElementThemeStyle) ? DesignSystemCfg.CssSelectorTypes.Element : DesignSystemCfg.CssSelectorTypes.Class;
				Jalnora.Genexus.Common.Objects.Themes.ThemeStyle themeStyle = item.Style.Parent;
				// Walks up the parent chain and puts each ancestor's name in front of the
				// selector. The separator depends on the type of the style just below it: " ."
				// below a class and " " below an element. For example, element div, then class
				// card, then class btn gives "div .card .btn", and selectorType ends as Element.
				while (themeStyle != null)
				{
					if (selectorType == DesignSystemCfg.CssSelectorTypes.Class)
					{
						selector = themeStyle.Name + " ." + selector;
					}
					else if (selectorType == DesignSystemCfg.CssSelectorTypes.Element)
					{
						selector = themeStyle.Name + " " + selector;
					}

					selectorType = (themeStyle is Jalnora.Genexus.Common.Objects.Themes.ElementThemeStyle) ? DesignSystemCfg.CssSelectorTypes.Element : DesignSystemCfg.CssSelectorTypes.Class;
					themeStyle = themeStyle.Parent;
				}
			}

			public static System.Collections.Generic.IEnumerable<LanviRa.Utils.Preview.PreviewColor> GetAllColors(Jalnora.Genexus.Common.Objects.Theme theme)
			{
				System.Collections.Generic.Dictionary<string, LanviRa.Utils.Preview.PreviewColor> dictionary = new System.Collections.Generic.Dictionary<string, LanviRa.Utils.Preview.PreviewColor>();
				// Groups the references by color name, with one PreviewColor for each name; each
				// reference becomes a referrer tagged with this theme's name.
				foreach (System.ValueTuple<string, ColorReference> item in GetColorReferences(theme))
				{
					if (!dictionary.ContainsKey(item.Item1))
					{
						dictionary[item.Item1] = new LanviRa.Utils.Preview.PreviewColor(item.Item1);
					}
					dictionary[item.Item1].AddReferrerClass(new LanviRa.Utils.Preview.ReferrerClass
					{
						SelectorType = item.Item2.ElementType,
						Name = item.Item2.ElementId,
						PropertyName = item.Item2.GxPropertyName,
						ThemeName = theme.QualifiedNameString
					});
				}
				return dictionary.Values;
			}

			public override void Save()
			{
				if (this.ColorPalette != null)
				{
					// The palette's dirty flag is replaced by the ThemeColors flag that
					// SetColorValue sets. The theme is saved in every case, and it becomes dirty
					// if its styles changed.
					this.ColorPalette.Dirty = this.ColorPalette.ThemeColors.Dirty;
					this.ColorPalette.Save();
				}
				this.Theme.Dirty = this.Theme.Dirty || this.Theme.ThemeStyles.Dirty;
				this.Theme.Save();
			}
		}
	}
}
