/*
 * Describes a theme loaded from XML and resolves most of its data through a fallback chain. If the
 * wizard settings name a different theme, that parent is used. Otherwise the theme's own non-empty
 * lists are used, and failing that, the theme named as original is fetched through
 * DesignSystemCfg.GetTheme. Per-instance lazy caches hold the flattened colors, color variants,
 * master pages, the style object and a sizable-items flag. StyleObjectChanged clears the
 * style-related caches, and closing the model context also drops the master pages. The first read
 * of ActualItemsGroups binds sizable items to the style object and applies saved wizard values,
 * and the color scheme helpers merge saved overrides with scheme colors into a map keyed by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Style.ThemeClassDefinition;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils.Preview;
using LanviRa.Utils.DesignSystemCfg.Settings;
using System.ComponentModel;
using LanviRa.Utils.PropertiesDefinition;

namespace LanviRa.Utils.DesignSystemCfg
{
	/// <summary>
	/// The constructor subscribes to Context.Closed, so the event source holds a reference to each
	/// instance until Dispose removes the handler.
	/// </summary>
	public class DscTheme : IDisposable
	{
		public DscTheme()
		{
			// Theme is only the default; the serializer overwrites it when the XML carries a type
			// attribute.
			Type = StyleTypes.Theme;
			// These lists are created up front so the Count checks in the Actual getters work when
			// the XML lacks the element; readWebLayoutSets and readColorVariants are not created
			// here, which is why their checks use the null-conditional operator.
			ItemsGroups = new List<ItemsGroup>();
			Images = new List<ImageDescription>();
			Colors = new List<StyleColor>();
			ColorSchemes = new List<ColorScheme>();
			Context.Closed += new Context.EnvironmentChangedEvent(Context_Closed);
		}
		public void Dispose()
		{
			// A new delegate over the same instance and method compares equal to the one added in
			// the constructor, so this removes that subscription.
			Context.Closed -= new Context.EnvironmentChangedEvent(Context_Closed);
		}
		/// <summary>
		/// Both the style object and the master page list are built from Context.Model, so they are
		/// discarded when the model closes.
		/// </summary>
		private void Context_Closed(KBModel Model)
		{
			StyleObjectChanged();
			m_MasterPages = null;
		}


		[XmlAttribute("name")]
		public string Name;


		[XmlAttribute("description")]
		public string Description;

		[XmlAttribute("type")]
		public StyleTypes Type;

		[XmlAttribute("sampleImage")]
		public string SampleImageName;

		[XmlAttribute("UX")]
		public string UX;

		[XmlAttribute("defaultColorScheme")]
		public string DefaultColorSchemeName;

		/// <summary>
		/// The theme's own attribute wins; otherwise only the original theme's raw attribute is
		/// read, not its own fallback chain.
		/// </summary>
		public string ActualDefaultColorSchemeName
		{
			get
			{
				if (DefaultColorSchemeName != null)
					return DefaultColorSchemeName;
				if (OriginalThemeName != null)
					return (DesignSystemCfg.GetTheme(OriginalThemeName) as DscTheme)?.DefaultColorSchemeName;
				else
					return null;
			}
		}


		/// <summary>
		/// Walks the parent chain to the first theme without a parent and takes that theme's
		/// ActualDefaultColorSchemeName.
		/// </summary>
		[XmlIgnore]
		public string StoredColorSchemeName
		{
			get
			{
				if (ParentTheme != null)
					return ParentTheme.StoredColorSchemeName;
				return ActualDefaultColorSchemeName;
			}
		}

		[XmlAttribute("originalThemeName")]
		public string OriginalThemeName;

		[XmlAttribute("defaultMasterPage")]
		public string DefaultMasterPageName;

		/// <summary>
		/// Lookup order is the own attribute, then the wizard's selected master page, then the same
		/// property on the original theme, which applies the same order recursively.
		/// </summary>
		public string ActualDefaultMasterPageName
		{
			get
			{
				if (DefaultMasterPageName != null)
					return DefaultMasterPageName;

				if ((DscSettings?.SelectedMasterPageName) != null)
					return DscSettings.SelectedMasterPageName;

				if (OriginalThemeName != null)
					return (DesignSystemCfg.GetTheme(OriginalThemeName) as DscTheme)?.ActualDefaultMasterPageName;
				return null;
			}
		}
		[XmlIgnore]
		public string MasterPageName
		{
			get
			{
				// The wizard selection is checked before the defaults, so a user choice overrides
				// the theme's defaultMasterPage attribute.
				if (DscSettings?.SelectedMasterPageName != null)
					return DscSettings.SelectedMasterPageName;

				if (ActualDefaultMasterPageName != null)
					return ActualDefaultMasterPageName;

				if (OriginalThemeName != null)
					return (DesignSystemCfg.GetTheme(OriginalThemeName) as DscTheme)?.MasterPageName;

				// Final fallback is the first master page found by scanning the export file.
				if (ActualMasterPages != null && ActualMasterPages.Count > 0)
					return DefaultMasterPage.Name;

				return null;
			}
		}


		/// <summary>
		/// Raw deserialized list, left null when the XML has no webLayoutSets element.
		/// </summary>
		[XmlArrayItem("webLayoutSet")]
		[XmlArray("webLayoutSets")]
		[Browsable(false)]
		public List<WebLayoutSet> readWebLayoutSets;

		[XmlIgnore]
		public List<WebLayoutSet> ActualWebLayoutSets
		{
			// Order is parent, then own non-empty list, then original theme; with none of these it
			// returns the own list, which may be null or empty.
			get
			{
				// If the theme is derived from another one, don't use its web layout sets
				if (ParentTheme != null)
					return ParentTheme.ActualWebLayoutSets;

				if (readWebLayoutSets?.Count > 0)
					return readWebLayoutSets;

				if (OriginalThemeName != null)
				{
					//We return the base theme and there is no reason to store
					// it in this theme, as there is no chance for it to change.
					return (DesignSystemCfg.GetTheme(OriginalThemeName) as DscTheme)?.ActualWebLayoutSets;
				}
				return readWebLayoutSets;
			}
		}

		/// <summary>
		/// position must lie within 0 to Count-1 of ActualWebLayoutSets.
		/// </summary>
		public WebLayoutSet GetWebLayoutSet(int position)
		{
			return ActualWebLayoutSets[position];
		}

		public WebLayoutSet GetWebLayoutSet(string description)
		{
			// Description match ignores case and yields null when no set matches.
			return ActualWebLayoutSets.FirstOrDefault(x => string.Compare(x.Description, description, true) == 0);
		}
		public WebLayoutSet GetWebLayoutSetWithObject(string objectName)
		{
			// Returns the first set holding a layout for objectName, or null.
			return ActualWebLayoutSets.FirstOrDefault(x => x.GetWebLayout(objectName) != null);
		}

		/// <summary>
		/// Matches by description rather than reference, so an equal set from another theme's list
		/// is still found; the result is -1 when none matches.
		/// </summary>
		public int GetWebLayoutSetIndex(WebLayoutSet webLayoutSet)
		{
			return GetWebLayoutSetIndex(webLayoutSet.Description);
		}

		public int GetWebLayoutSetIndex(string description)
		{
			return ActualWebLayoutSets.FindIndex(x => string.Compare(x.Description, description, true) == 0);
		}




		[XmlArrayItem("image")]
		[XmlArray("images")]
		[Browsable(false)]
		public List<ImageDescription> Images;

		public string GetImageColor(string imageName)
		{
			// Name match ignores case; null is returned both when no image matches and when the
			// image has no color name.
			ImageDescription imageData = ActualImages.FirstOrDefault(x => string.Compare(x.Name, imageName, true) == 0);
			if (imageData == null)
				return null;

			return imageData.ColorName;
		}

		[XmlIgnore]
		public List<ImageDescription> ActualImages
		{
			get
			{
				// If the theme is derived from another one, don't use its images
				if (ParentTheme != null)
					return ParentTheme.ActualImages;
				if (Images.Count > 0)
					return Images;
				if (OriginalThemeName != null)
				{
					//We return the base theme and there is no reason to store
					// it in this theme, as there is no chance for it to change.
					return (DesignSystemCfg.GetTheme(OriginalThemeName) as DscTheme)?.ActualImages;
				}
				else
					return Images;
			}

		}
		[XmlArrayItem("color-variant")]
		[XmlArray("color-variants")]
		[Browsable(false)]
		public List<SupportedColorVariant> readColorVariants;
		private List<SupportedColorVariant> m_colorVariants;

		/// <summary>
		/// Unlike the other Actual getters, the own list is checked before the parent. The result
		/// is cached and never reset, and it falls back to an empty list so callers can call Find
		/// without a null check.
		/// </summary>
		[XmlIgnore]
		public List<SupportedColorVariant> ColorVariants
		{
			get
			{
				if (m_colorVariants == null)
				{
					if (readColorVariants?.Count > 0)
						m_colorVariants = readColorVariants;
					else if (ParentTheme != null)
						m_colorVariants = ParentTheme.ColorVariants;
					else if (OriginalThemeName != null)
						m_colorVariants = (DesignSystemCfg.GetTheme(OriginalThemeName) as DscTheme)?.ColorVariants;

					if (m_colorVariants == null)
						m_colorVariants = new List<SupportedColorVariant>();
				}
				return m_colorVariants;
			}
		}

		public SupportedColorVariant GetColorVariant(string name)
		{
			SupportedColorVariant colorVariant = ColorVariants.Find(x => Strings.EqualsIgnoreCase(x.Name, name));
			// Returns SupportedColorVariant.Empty instead of null so callers can use the result
			// directly.
			return colorVariant ?? SupportedColorVariant.Empty;
		}


		/// <summary>
		/// Mixed list: each color element becomes a ThemeColor and each colorGroup element becomes
		/// a StyleColorGroup.
		/// </summary>
		[XmlArray("colors")]
		[XmlArrayItem("color", typeof(ThemeColor))]
		[XmlArrayItem("colorGroup", typeof(StyleColorGroup))]
		[Browsable(false)]
		public List<StyleColor> Colors;

		public List<StyleColor> GroupedStyleColors
		{
			get
			{
				if (ParentTheme != null)
					return ParentTheme.GroupedStyleColors;
				if (Colors.Count > 0)
					return Colors;
				if (OriginalThemeName != null)
				{
					//We return the base theme and there is no reason to store
					// it in this theme, as there is no chance for it to change.
					return (DesignSystemCfg.GetTheme(OriginalThemeName) as DscTheme)?.GroupedStyleColors;
				}
				else
					return Colors;
			}

		}

		/// <summary>
		/// Flattened colors, cached until StyleObjectChanged resets them.
		/// </summary>
		private List<ThemeColor> m_themeColors;
		[XmlIgnore]
		public List<ThemeColor> ActualColors
		{
			get
			{
				if (m_themeColors == null)
				{
					m_themeColors = new List<ThemeColor>();
					// Groups are expanded in place, e.g. [A, Group{B, C}, D] becomes [A, B, C, D].
					foreach (StyleColor color in GroupedStyleColors)
					{
						if (color is ThemeColor themeColor)
							m_themeColors.Add(themeColor);
						else if (color is StyleColorGroup colorGroup)
							m_themeColors.AddRange(colorGroup.Colors);
					}
				}
				return m_themeColors;
			}
		}


		[Browsable(false)]
		[XmlArray("colorSchemes")]
		[XmlArrayItem("colorScheme")]
		public List<ColorScheme> ColorSchemes;

		[XmlIgnore]
		public List<ColorScheme> ActualColorSchemes
		{
			get
			{
				if (ParentTheme != null)
					return ParentTheme.ActualColorSchemes;
				if (ColorSchemes.Count > 0)
					return ColorSchemes;
				if (OriginalThemeName != null)
				{
					//We return the base theme and there is no reason to store
					// it in this theme, as there is no chance for it to change.
					return (DesignSystemCfg.GetTheme(OriginalThemeName) as DscTheme)?.ActualColorSchemes;
				}
				else
					return ColorSchemes;
			}

		}

		[Browsable(false)]
		[XmlArrayItem("itemsGroup")]
		[XmlArray("itemsGroups")]
		public List<ItemsGroup> ItemsGroups;

		/// <summary>
		/// The groups may belong to a parent or original theme, but the one-time initialization
		/// flag is held by this instance.
		/// </summary>
		public List<ItemsGroup> ActualItemsGroups()
		{
			List<ItemsGroup> itemsGroups;
			if (ParentTheme != null)
				itemsGroups = ParentTheme.ActualItemsGroups();
			else if (ItemsGroups.Count > 0)
				itemsGroups = ItemsGroups;
			else if (OriginalThemeName != null)
				itemsGroups = (DesignSystemCfg.GetTheme(OriginalThemeName) as DscTheme)?.ActualItemsGroups();
			else
				itemsGroups = ItemsGroups;

			InitializeSizableItems(itemsGroups);

			return itemsGroups;
		}

		/// <summary>
		/// Lazy sequence; enumerating it calls ActualItemsGroups, which can trigger sizable-item
		/// initialization.
		/// </summary>
		public IEnumerable<SizableItem> AllSizableItems()
		{
			foreach (ItemsGroup itemGroup in ActualItemsGroups())
			{
				foreach (SizableItem sizableItem in itemGroup.SizableItems)
				{
					yield return sizableItem;
				}
			}
		}

		/// <summary>
		/// Wizard settings drive the parent theme name, the selected master page and the saved
		/// sizable values.
		/// </summary>
		[XmlElement("DesignSystemConfigurationWizard")]
		public DesignSystemConfigurationWizard DscSettings;

		[XmlIgnore]
		public string SampleImageFile => Path.Combine(Constants.ToolsDirectory, "DesignSystemConfigurationWizard", SampleImageName);

		[XmlIgnore]
		public DefaultUXConfiguration DefaultUX
		{
			get
			{
				DefaultUXConfiguration defaultUX;
				if (ParentTheme != null)
				{
					return ParentTheme.DefaultUX;
				}
				else if (Enum.TryParse(UX, out defaultUX))
				{
					return defaultUX;
				}
				else
				{
					Enum.TryParse(Name, out defaultUX);
					return defaultUX;
				}
			}
		}

		public DscTheme ParentTheme
		{
			get
			{
				// The parent is the theme named by the wizard settings; a theme naming itself is
				// not treated as its own parent, and the result is null when GetTheme returns no
				// DscTheme.
				return (BasedOnThemeName != null && BasedOnThemeName != Name) ? (DesignSystemCfg.GetTheme(BasedOnThemeName) as DscTheme) : null;
			}
		}
		public DscTheme ActualTheme
		{
			get { return ParentTheme ?? this; }
		}

		public ColorScheme GetColorScheme(string name)
		{
			return ActualColorSchemes.FirstOrDefault(x => x.Name == name);
		}

		public override string ToString()
		{
			return Name;
		}

		[XmlIgnore]
		public StyleTypes ActualType
		{
			get
			{
				if (ParentTheme == null)
					return Type;
				else
					return ParentTheme.Type;
			}
		}
		[XmlIgnore]
		public string ActualName => BasedOnThemeName ?? Name;

		[XmlIgnore]
		public string BasedOnThemeName => DscSettings?.ActualThemeName;

		/// <summary>
		/// Master page cache, cleared by Context_Closed.
		/// </summary>
		private List<ObjectHeader> m_MasterPages;
		[XmlIgnore]
		public List<ObjectHeader> ActualMasterPages
		{
			get
			{
				if (m_MasterPages == null)
				{
					if (ParentTheme != null)
						m_MasterPages = ParentTheme.ActualMasterPages;
					else if (OriginalThemeName != null)
						m_MasterPages = (DesignSystemCfg.GetTheme(OriginalThemeName) as DscTheme)?.ActualMasterPages;
					else
					{
						// Keeps only web panels from the export file whose type property equals
						// the enum's default value and whose theme reference resolves, ignoring
						// case, to ActualName.
						m_MasterPages = new List<ObjectHeader>();
						foreach (IExportItem exportObject in DesignSystemCfg.Xpz.ObjectsInXpz(Context.Model))
						{
							if (exportObject.Type != typeof(WebPanel).GUID)
								continue;
							XmlNode webpanel_xml = DesignSystemCfg.Xpz.GetObjectXml(exportObject.ObjectName, exportObject.Type);
							if (webpanel_xml != null)
							{
								if (WebPanelTypeProperty.Instance.GetValue(webpanel_xml) != default(Jalnora.Genexus.Common.Properties.WBP.Type_Enum))
									continue;
								KBObjectReference themeReference = ThemeProperty.Instance.GetValue(webpanel_xml, Context.Model);
								if ((themeReference != null) && (themeReference != KBObjectReference.None))
								{
									if (string.Compare(ActualName, themeReference.GetFullQualifiedName(Context.Model), true) == 0)
									{
										m_MasterPages.Add(new ObjectHeader(typeof(WebPanel).GUID, exportObject.QualifiedName.ToString(), exportObject.ObjectDescription));
									}
								}
							}
						}
					}
				}
				return m_MasterPages;
			}
		}

		public ObjectHeader GetMasterPage(string name)
		{
			return ActualMasterPages.FirstOrDefault(x => string.Compare(x.Name, name, true) == 0);
		}
		public ObjectHeader GetMasterPageAt(int pos)
		{
			return ActualMasterPages[pos];
		}
		/// <summary>
		/// Requires ActualMasterPages to be non-empty.
		/// </summary>
		public ObjectHeader DefaultMasterPage
		{
			get
			{
				return ActualMasterPages[0];
			}
		}

		/// <summary>
		/// Returns -1 for a null page or when no entry is equal to it under ObjectHeader.Equals.
		/// </summary>
		public int GetMasterPagePosition(ObjectHeader masterPage)
		{
			if (masterPage == null)
				return -1;

			return ActualMasterPages.FindIndex(x => masterPage.Equals(x));
		}

		public bool HasMasterPage(ObjectHeader masterPage)
		{
			return GetMasterPagePosition(masterPage) >= 0;
		}

		/// <summary>
		/// A null m_styleKBObject is the trigger for rebuilding the style object; the two fields
		/// are replaced together.
		/// </summary>
		private KBObject m_styleKBObject;
		private StyleObject m_styleobject;
		public StyleObject StyleObject
		{
			get
			{
				if (m_styleKBObject == null)
				{
					// Resetting the flag makes the next ActualItemsGroups call rebind sizable
					// items to the new style object.
					m_sizableItemsInitialized = false;
					m_styleKBObject = StyleObject.GetKBObject(Context.Model, ActualName);
					// The style is not in the KB, so an object of the matching kind is built,
					// filled from the export file and paired with its preview CSS.
					if (m_styleKBObject == null)
					{
						if (ActualType == StyleTypes.DesignSystem)
							m_styleKBObject = new DesignSystem(Context.Model);
						else
							m_styleKBObject = new Theme(Context.Model);
						m_styleKBObject.Name = ActualName;
						UpdateStyleObjectFromXpz(m_styleKBObject);
						string styleBody = File.ReadAllText(Path.Combine(LanviRaPreviewProvider.PreviewDirectory, m_styleKBObject.QualifiedNameString + ".css"));
						string baseDirectory = LanviRaPreviewProvider.PreviewDirectory.Replace(@"\", "/");
						styleBody = Regex.Replace(styleBody, @"(url\('file:\/\/\/).*?\/([a-z0-9 \._-]+)'\)", "$1" + baseDirectory + "/$2')", RegexOptions.IgnoreCase);

						m_styleobject = new StyleObject(m_styleKBObject, styleBody);
					}
					else
						m_styleobject = new StyleObject(m_styleKBObject);
					// Changes to the base object clear the cached style data through
					// StyleObjectChanged.
					m_styleobject.BaseObjectChangedMethod = new StyleObject.BaseObjectChanged(StyleObjectChanged);
				}
				return m_styleobject;
			}
		}

		/// <summary>
		/// Replaces the object's content with the export-file definition that has the same
		/// qualified name and type.
		/// </summary>
		public static void UpdateStyleObjectFromXpz(KBObject xpzStyleObject)
		{
			XmlNode styleXml = DesignSystemCfg.Xpz.GetObjectXml(xpzStyleObject.QualifiedNameString, xpzStyleObject.Type);
			ImportExport.ImportInObject(styleXml.OuterXml, ImportExport.DefaultImportOptions, xpzStyleObject);
		}

		private void StyleObjectChanged()
		{
			// Clearing the KB object forces the StyleObject getter to rebuild on its next read.
			m_styleKBObject = null;
			m_themeColors = null;
			m_sizableItemsInitialized = false;
		}

		private bool m_sizableItemsInitialized;
		/// <summary>
		/// Runs once until the flag is reset. Each sizable's CfgProperty is initialized against
		/// StyleObject, then each of its properties to set receives any value saved in the wizard
		/// settings.
		/// </summary>
		private void InitializeSizableItems(List<ItemsGroup> itemsGroups)
		{
			if (m_sizableItemsInitialized)
				return;
			m_sizableItemsInitialized = true;
			foreach (ItemsGroup group in itemsGroups)
			{
				foreach (SizableItem sizable in group.SizableItems)
				{
					sizable.CfgProperty.InitializeCfgProperty(StyleObject, sizable);
					foreach (CfgProperty propertyToSet in sizable.CfgProperty.PropertiesToSet)
						SetValueFromSettings(sizable.SelectorType, sizable.SelectorId, sizable.VariableId, propertyToSet);
				}
			}
		}

		/// <summary>
		/// Looks up a saved value by selector type, selector id, variable id and property type;
		/// nothing is applied when there are no settings or no saved value.
		/// </summary>
		private void SetValueFromSettings(CssSelectorTypes elementType, string elementId, string variableId, CfgProperty cfgProperty)
		{
			DesignSystemConfigurationWizard.SavedValue savedColor = DscSettings?.GetSizableElement(elementType, elementId, variableId, cfgProperty.Type);
			savedColor?.SetValues(cfgProperty);
		}

		/// <summary>
		/// Builds a map keyed by color name from ActualColors. Each entry starts from a clone of
		/// the matching saved map, matched ignoring case, or from a new map, and is then updated
		/// from the scheme color or a blank one with that name. Color names must be unique because
		/// Dictionary.Add rejects duplicates.
		/// </summary>
		public Dictionary<string, HtmlColorMap> SelectedColorSchemeColors(string styleName, string selectedColorScheme)
		{
			Dictionary<string, HtmlColorMap> toolsMappedColors = new Dictionary<string, HtmlColorMap>();
			List<HtmlColorMap> savedColorMaps = LastSavedColorMaps;
			ColorScheme colorScheme = GetColorScheme(selectedColorScheme);
			foreach (ThemeColor themeColor in ActualColors)
			{
				SchemeColor schemeColor = colorScheme.GetSchemeColor(themeColor.Name) ?? new SchemeColor() { Name = themeColor.Name };
				HtmlColorMap toolColorMap = savedColorMaps.Find(x => Strings.EqualsIgnoreCase(x.Name, themeColor.Name))?.Clone() ?? new HtmlColorMap(themeColor.Name);
				// The flag passed is true when either the style or the scheme differs from the
				// currently configured theme and scheme.
				toolColorMap.UpdateData(schemeColor, styleName != DesignSystemCfgSettings.Instance?.ActualThemeName || selectedColorScheme != DesignSystemCfgSettings.Instance?.ColorScheme.Name);
				toolsMappedColors.Add(toolColorMap.Name, toolColorMap);
			}
			return toolsMappedColors;
		}

		/// <summary>
		/// For the configured theme, clones of the user-changed colors come first, then scheme
		/// colors not yet present. For example, changed {Primary} plus scheme {Primary, Accent}
		/// gives [changed Primary, scheme Accent].
		/// </summary>
		private List<HtmlColorMap> LastSavedColorMaps
		{
			get
			{
				List<HtmlColorMap> colorMaps;
				string colorSchemeName;
				if (ActualName == DesignSystemCfgSettings.Instance.ActualThemeName)
				{
					colorSchemeName = DesignSystemCfgSettings.Instance.ColorScheme.Name ?? StoredColorSchemeName;
					colorMaps = new List<HtmlColorMap>();
					if (DesignSystemCfgSettings.Instance.ColorScheme.ChangedColors != null)
						colorMaps.AddRange(DesignSystemCfgSettings.Instance.ColorScheme.ChangedColors.Select(x => (HtmlColorMap)x.Clone()));
				}
				else
				{
					colorSchemeName = StoredColorSchemeName;
					colorMaps = new List<HtmlColorMap>();
				}

				foreach (SchemeColor item in GetColorScheme(colorSchemeName)?.Colors ?? Enumerable.Empty<SchemeColor>())
				{
					// This name check is case-sensitive, unlike the lookup in
					// SelectedColorSchemeColors.
					if (colorMaps.Find(x => x.Name == item.Name) == null)
						colorMaps.Add(new HtmlColorMap(item));
				}
				return colorMaps;
			}
		}
	}
}
