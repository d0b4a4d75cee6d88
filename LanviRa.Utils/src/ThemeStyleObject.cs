/*
 * Adapts a theme and its referenced color palette to the design-system configuration interface.
 * Color values are looked up by name in the palette instead of a CSS token set. Other properties
 * are read from CSS class rules. Edits go back either into CSS rules or into the theme's style
 * collection. Saving the theme, a same-type object with the same qualified name, or the cached
 * palette clears the CSS cache. Color cross-references sit in a dictionary that is built lazily on
 * first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects.Themes;
using Jalnora.Genexus.Common.Objects.Themes.CustomTypes;

using Jalnora.Udm.Framework;

using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;

using Settings.DesignSystemConfigurationWizard;

namespace LanviRa.Utils
{
	public partial class StyleObject
	{
		#region "Internal classes"

		public abstract partial class InternalStyleObject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			protected virtual void OnAfterSaveKBObject(KBObjectEventArgs args)
			{
				// When the knowledge base has closed, the handler removes itself from Context and
				// does nothing else, so it stops running for an object whose KB is gone.
				if (!m_kbobject.KB.IsOpen)
				{
					Context.OnAfterSaveKBObject -= OnAfterSaveKBObject;
					return;
				}

				if (args.Key == m_kbobject.Key)
				{
					// The cache is cleared both when this exact object is saved and when another
					// object of the same type with the same qualified name is saved.
					ClearCssCache();
				}
				else if (args.Key.Type == m_kbobject.Key.Type && m_kbobject.QualifiedName == args.KBObject.QualifiedName)
				{
					ClearCssCache();
				}
			}

			public String ColorValue(string colorName)
			{
				// Null, empty or whitespace names give null without a lookup; other names resolve
				// through the "colors" token set.
				if (String.IsNullOrWhiteSpace(colorName))
					return null;

				return GetTokenValueFromCss("colors", colorName);
			}
		}

		#endregion

		#region "ThemeStyleObject"

		public partial class ThemeStyleObject : InternalStyleObject
		{
			Jalnora.Genexus.Common.Objects.Theme Theme
			{
				get
				{
					return (Jalnora.Genexus.Common.Objects.Theme)m_kbobject;
				}
			}

			private Jalnora.Genexus.Common.Objects.ColorPalette m_colorPalette;

			private Jalnora.Genexus.Common.Objects.ColorPalette ColorPalette
			{
				get
				{
					// The palette is loaded lazily, and the load is retried on each access while
					// the KB is closed or the theme has no palette reference. The "as" cast leaves
					// null when the key resolves to something other than a palette.
					if (m_colorPalette == null && Theme.Model.KB.IsOpen && Theme.ColorPaletteReference != null)
					{
						m_colorPalette = KBObject.Get(Model, Theme.ColorPaletteReference.Key) as Jalnora.Genexus.Common.Objects.ColorPalette;
					}
					return m_colorPalette;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public ThemeStyleObject(KBModel model)
					: base(model)
			{
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public ThemeStyleObject(Jalnora.Genexus.Common.Objects.Theme theme)
					: base(theme)
			{
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			protected override void OnAfterSaveKBObject(KBObjectEventArgs args)
			{
				base.OnAfterSaveKBObject(args);

				// Saving the referenced palette drops the cached instance so the next ColorPalette
				// access reloads it, then clears the CSS cache.
				if (args.Key == ColorPalette?.Key)
				{
					m_colorPalette = null;
					ClearCssCache();
				}
			}

			public override List<string> StyleFonts
			{
				get
				{
					var fonts = new List<string>();

					foreach (var font in Theme.ThemeFonts.Fonts)
					{
						fonts.Add(font.Name);
					}

					return fonts;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void InitializeCfgProperty(CfgProperty cfgProperty, CssSelectorTypes selectorType, string selectorId, string variableId, string defaultValueVariableId)
			{
				// Non-color properties take their value from the CSS rule of the given selector.
				// Color properties take it from the palette.
				if (!(cfgProperty is ColorCfgProperty))
				{
					// Without a selector there is no rule to read, so a warning is logged and the
					// property is left unchanged.
					if (selectorId == null)
					{
						TALTALINOutput.Warning(string.Format("No 'selectorId' specified for property {0} - {1}, defaultToken:{2}, token:{3}", cfgProperty.Name(), selectorType, defaultValueVariableId, variableId), null);
						return;
					}

					int cssPropertyPosition;
					int cssPropertyLength;

					cfgProperty.CombinarConValorDeAtributoCss(CSS.GetClassPropertyValue(selectorType, selectorId, cfgProperty, out cssPropertyPosition, out cssPropertyLength));
					return;
				}

				// The default-value token takes priority over the token. When both are null the
				// property is left unchanged.
				if (defaultValueVariableId != null)
					cfgProperty.CombinarConValorDeAtributoCss(PaletteColorHtmlValue(defaultValueVariableId));
				else if (variableId != null)
					cfgProperty.CombinarConValorDeAtributoCss(PaletteColorHtmlValue(variableId));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string ReadonlyClassName(string className)
			{
				// For example, "Button" becomes "ReadonlyButton".
				return $"Readonly{className}";
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string ReadonlyCssAttribute()
			{
				return string.Empty;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string GetTokenValueFromCss(string tokenSet, string variableId)
			{
				// Only the "colors" token set is supported; any other set yields null.
				if (tokenSet == "colors")
					return PaletteColorHtmlValue(variableId);

				return null;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string ColorVariableName(string colorName)
			{
				return colorName;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private ColorType2 PaletteColorValue(string colorName)
			{
				// Reads ColorPaletteReference directly rather than through the cached ColorPalette
				// property.
				var palette = Theme.ColorPaletteReference;

				if (palette == null)
					return null;

				// Takes the first palette color whose name matches exactly, using case-sensitive
				// string equality.
				var c = palette.Palette.PaletteColors.Find(x => x.Name == colorName);

				if (c == null)
					return null;

				return (ColorType2)c.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private string PaletteColorHtmlValue(string colorName)
			{
				var c = PaletteColorValue(colorName);

				if (c != null)
					return c.HtmlColor;

				return null;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void SetColorValueInCss(CSS css, string colorName, string colorValue)
			{
				GenericCfgProperty cfgProperty = null;

				// Each recorded reference to the color gets a property named after that reference,
				// carrying the new color. That property's CSS value is written into the element's
				// rule, with ElementId used as both selector and variable id. A color with no
				// references writes nothing.
				foreach (ColorReference colorReference in GetColorReferences(colorName))
				{
					cfgProperty = new GenericCfgProperty(colorReference.GxPropertyName);
					cfgProperty.AddGeneXusColorValue(colorValue);

					css.SetCssRuleAtribute(colorReference.ElementType, colorReference.ElementId, colorReference.ElementId, cfgProperty, cfgProperty.GetCssValue());
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void SetElementValueInCss(CSS css, CssSelectorTypes selectorType, string selectorId, string variableId, CfgProperty cfgProperty, string value)
			{
				css.SetCssRuleAtribute(selectorType, selectorId, variableId, cfgProperty, value);
			}

			public override IEnumerable<PreviewColor> AvailableColors
			{
				get
				{
					var table = new Dictionary<string, PreviewColor>();

					// Palette colors with repeated names are merged: only the first occurrence
					// creates a PreviewColor, and its referrer classes come from that color's
					// cross-references.
					foreach (PaletteColor color in this.Theme.PaletteColors)
					{
						if (!table.ContainsKey(color.Name))
						{
							var aux = new PreviewColor(color.Name)
							{
								ReferrerClasses = new List<ReferrerClass>()
							};
							aux.AddReferrerClasses(GetColorReferences(color.Name).Select(r => new ReferrerClass(r)));

							table.Add(color.Name, aux);
						}
					}
					return table.Values;
				}
			}

			private Dictionary<string, List<ColorReference>> m_cachedColorsXref;

			private Dictionary<string, List<ColorReference>> CachedColorsXref
			{
				get
				{
					if (m_cachedColorsXref == null)
					{
						m_cachedColorsXref = new Dictionary<string, List<ColorReference>>();
						LoadColorReferencesFromXml();
					}

					return m_cachedColorsXref;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public IEnumerable<ColorReference> GetColorReferences(string colorName)
			{
				// An unknown name gets an empty list stored under it, so every later call returns
				// that same list and the cache grows by one entry per distinct name queried.
				if (CachedColorsXref.ContainsKey(colorName))
					return CachedColorsXref[colorName];

				if (!CachedColorsXref.ContainsKey(colorName))
					CachedColorsXref.Add(colorName, new List<ColorReference>());

				return CachedColorsXref[colorName];
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void SetPropertyValue(SizableElement item, CfgProperty.DesignSystemOptionValue optionValue)
			{
				ThemeStyle cssClass = (ThemeStyle)Theme.ThemeStyles.GetByName(item.Name);

				if (cssClass == null)
				{
					// A name made only of word characters, such as "Button", becomes a GeneXus
					// class style based on "Section". A name like "Button:hover" becomes a plain
					// class style with no parent.
					if (Regex.IsMatch(item.Name, @"^\w+$"))
					{
						cssClass = new GxClassThemeStyle(Theme.ThemeStyles, (ThemeStyle)Theme.ThemeStyles.GetByName("Section"), "Section");
					}
					else
					{
						cssClass = new ClassThemeStyle(this.Theme.ThemeStyles, null);
					}

					cssClass.Name = item.Name;

					Theme.ThemeStyles.Styles.Add(cssClass);
				}

				cssClass.SetGeneXusPropertyValue(item.CfgProperty, optionValue, item.DefaultValueVariableId);

				// Marks the style collection dirty so the new or changed style is persisted.
				this.Theme.ThemeStyles.Dirty = true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override bool UpdateImageColor(Jalnora.Genexus.Common.Objects.Image img, HtmlColorMap htmlColorMap, Jalnora.Genexus.Common.CustomTypes.ThemeWebReference styleObjectReference)
			{
				// Returns false without touching the image when images already exist for this
				// theme, unless ForceUpdate is set.
				if (!htmlColorMap.ForceUpdate && ImageUtils.HasImagesFor(img, this.m_kbobject.Key, null, null, null)) return false;

				ImageUtils.ApplyHtmlColorMapToImage(img, htmlColorMap.AsXmlString, htmlColorMap.AsTranslated, styleObjectReference, this.Model);

				return true;
			}
		}
		#endregion
	}
}
