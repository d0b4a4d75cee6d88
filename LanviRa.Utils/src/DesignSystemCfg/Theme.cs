/*
 * Describes one design system theme that is read from and written to XML: its name, UX, defaults,
 * web layout sets, images, colors, color schemes, item groups and wizard settings. A theme can be
 * based on another theme, named by DscSettings.ActualThemeName and fetched through
 * DesignSystemCfg.GetTheme. The "Actual" members then answer from that parent, so a derived theme
 * reports its base's colors, schemes, item groups, UX and master pages. Master pages are found by
 * scanning the XPZ objects and are cached in m_MasterPages. Most name lookups ignore case, but
 * GetColorScheme compares names exactly.
 */
using Jalnora.Architecture.Common.Objects;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.Genexus.Common.Objects;
using System;
using LanviRa.Utils.DesignSystemCfg.Settings;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.Udm.Framework;
using System.ComponentModel;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Properties;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class Theme
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlAttribute("description")]
        public string Description;

        [XmlAttribute("sampleImage")]
        public string SampleImageName;

        [XmlAttribute("UX")]
        public string UX;

        [XmlAttribute("defaultColorScheme")]
        public string DefaultColorSchemeName;

        [XmlAttribute("defaultMasterPage")]
        public string DefaultMasterPageName;

        [XmlArray("webLayoutSets")]
        [XmlArrayItem("webLayoutSet")]
        public List<WebLayoutSet> WebLayoutSets;

        [XmlArray("images")]
        [XmlArrayItem("image")]
        public List<ImageDescription> Images;

        [Browsable(false)]
        [XmlArray("colors")]
        [XmlArrayItem("color")]
        public List<ThemeColor> Colors;
        /// <summary>
        /// Cache for ActualColors, built from the first color scheme when the theme lists no colors
        /// of its own.
        /// </summary>
        private List<ThemeColor> m_themeColors;

        [Browsable(false)]
        [XmlArray("colorSchemes")]
        [XmlArrayItem("colorScheme")]
        public List<ColorSchemeDescription> ColorSchemes;

        [Browsable(false)]
        [XmlArray("itemsGroups")]
        [XmlArrayItem("itemsGroup")]
        public List<ItemsGroup> ItemsGroups;

        [XmlElement("DesignSystemConfigurationWizard")]
        public DesignSystemConfigurationWizard DscSettings;

        [XmlIgnore]
        public string StoredColorSchemeName
        {
            // Walks up the parent chain and returns the DefaultColorSchemeName of the theme at the
            // top, ignoring any value set on the derived theme.
            get
            {
                if (ParentTheme != null)
                    return ParentTheme.StoredColorSchemeName;
                return DefaultColorSchemeName;
            }
        }

        [XmlIgnore]
        public string MasterPageName
        {
            get
            {
                // Tries the wizard's selection first, then the theme's default, then the first
                // discovered master page; it returns null only when all three are missing.
                if (!ReferenceEquals(DscSettings?.SelectedMasterPageName, null))
                    return DscSettings.SelectedMasterPageName;
                if (!ReferenceEquals(DefaultMasterPageName, null))
                    return DefaultMasterPageName;
                if (!ReferenceEquals(ActualMasterPages, null)
                    && ActualMasterPages.Count > 0)
                    return DefaultMasterPage.Name;
                return null;
            }
        }

        /// <summary>
        /// Indexes the list directly, so a position outside 0..Count-1 throws instead of returning
        /// null.
        /// </summary>
        public WebLayoutSet GetWebLayoutSet(int position)
        {
            return WebLayoutSets[position];
        }

        public WebLayoutSet GetWebLayoutSet(string description)
        {
            // Compares descriptions without regard to case and returns null when no set matches.
            return WebLayoutSets.FirstOrDefault(x => string.Compare(x.Description, description, true) == 0);
        }

        public WebLayoutSet GetWebLayoutSetWithObject(string objectName)
        {
            // Returns the first set in list order that has a layout for the object, or null if
            // none has one.
            return WebLayoutSets.FirstOrDefault(x => x.GetWebLayout(objectName) != null);
        }

        public int GetWebLayoutSetIndex(WebLayoutSet webLayoutSet)
        {
            return GetWebLayoutSetIndex(webLayoutSet.Description);
        }

        public int GetWebLayoutSetIndex(string description)
        {
            // Returns -1 when no description matches, with case ignored.
            return WebLayoutSets.FindIndex(x => string.Compare(x.Description, description, true) == 0);
        }

        public string GetImageColor(string imageName)
        {
            // Compares image names without regard to case, so "Logo" finds "logo".
            ImageDescription imDesc = Images.FirstOrDefault(x => string.Compare(x.Name, imageName, true) == 0);
            if (imDesc == null)
                return null;
            return imDesc.ColorName;
        }

        #region Non XML data
        [XmlIgnore]
        public List<ThemeColor> ActualColors
        {
            get
            {
                // A parent theme wins outright; otherwise the theme's own Colors are used when it
                // has any. If it has none, a list is built once from the first color scheme, using
                // each color's name as both its Name and its Description. An empty
                // ActualColorSchemes makes the [0] index throw.
                if (ParentTheme != null)
                    return ParentTheme.ActualColors;
                if (Colors.Count > 0)
                    return Colors;
                if (m_themeColors == null)
                {
                    m_themeColors = new List<ThemeColor>();
                    m_themeColors.AddRange(ActualColorSchemes[0].Colors.Select(x => new ThemeColor() { Name = x.Name, Description = x.Name }));
                }
                return m_themeColors;
            }
        }

        [XmlIgnore]
        public List<ColorSchemeDescription> ActualColorSchemes
        {
            get
            {
                // With a parent this returns the parent's own ColorSchemes list. It goes up one
                // level only, unlike ActualItemsGroups, which keeps recursing.
                if (ParentTheme == null)
                    return ColorSchemes;
                return ParentTheme.ColorSchemes;
            }
        }

        [XmlIgnore]
        public List<ItemsGroup> ActualItemsGroups
        {
            get
            {
                if (ParentTheme == null)
                    return ItemsGroups;
                return ParentTheme.ActualItemsGroups;
            }
        }

        [XmlIgnore]
        public string SampleImageFile => Path.Combine(Constants.ToolsDirectory, "DesignSystemConfigurationWizard", SampleImageName);

        [XmlIgnore]
        public DefaultUXConfiguration DefaultUX
        {
            get
            {
                DefaultUXConfiguration res;
                // A parent decides first. Otherwise UX is parsed as an enum member, and then Name
                // is tried. If both fail, res holds the enum's default value, because a failed
                // TryParse resets its out value.
                if (ParentTheme != null)
                    return ParentTheme.DefaultUX;
                if (Enum.TryParse(UX, out res))
                    return res;
                Enum.TryParse(Name, out res);
                return res;
            }
        }

        public Theme ParentTheme
        {
            get
            {
                // Returns null when there is no base theme or the base names this theme itself,
                // which stops a theme from being its own parent. The parent is looked up again on
                // every access.
                if (BasedOnTheme == null || BasedOnTheme == Name)
                    return null;
                return (Theme)DesignSystemCfg.GetTheme(BasedOnTheme);
            }
        }

        public Theme ActualTheme
        {
            get
            {
                // Resolves to the base theme when there is one, and to this theme when there is
                // not.
                return ParentTheme ?? this;
            }
        }
        public ColorSchemeDescription GetColorScheme(string name)
        {
            // Matches names exactly, with case counted, and returns null when no scheme matches.
            return ActualColorSchemes.FirstOrDefault(x => x.Name == name);
        }

        public string GetDefaultMasterPageName()
        {
            // Uses the opposite order to MasterPageName: the theme's default comes before the
            // wizard selection, and there is no fallback to the discovered master pages.
            var d = DefaultMasterPageName;
            if (d == null)
                d = DscSettings?.SelectedMasterPageName;
            return d;
        }

        public override string ToString()
        {
            return Name;
        }

        [XmlIgnore]
        public string ActualName
        {
            get
            {
                // This name decides which master pages belong to the theme in ActualMasterPages.
                return BasedOnTheme ?? Name;
            }
        }

        [XmlIgnore]
        public string BasedOnTheme
        {
            get
            {
                return DscSettings?.ActualThemeName;
            }
        }

        [XmlIgnore]
        public List<ObjectHeader> ActualMasterPages
        {
            get
            {
                // Computed once and then kept; a derived theme stores its parent's list instance
                // rather than a copy.
                if (m_MasterPages == null)
                {
                    if (ParentTheme != null)
                        m_MasterPages = ParentTheme.ActualMasterPages;
                    else
                    {
                        m_MasterPages = new List<ObjectHeader>();
                        // Keeps only web panels whose type is MasterPage and whose theme reference
                        // is not None. That reference's fully qualified name must also equal
                        // ActualName, with case ignored.
                        foreach (var item in DesignSystemCfg.Xpz.ObjectsInXpz)
                        {
                            if (item.Type == typeof(WebPanel).GUID)
                            {
                                var obj = DesignSystemCfg.Xpz.GetObjectXml(item.ObjectName, item.Type);
                                if (obj != null && WebPanelTypeProperty.Instance.GetValue(obj) == Jalnora.Genexus.Common.Properties.WBP.Type_Enum.MasterPage)
                                {
                                    var th = ThemeProperty.Instance.GetValue(obj, Context.Model);
                                    if (th != null 
                                        && th != KBObjectReference.None)
                                    {
                                        if (String.Compare(ActualName, th.GetFullQualifiedName(Context.Model), true) == 0)
                                            m_MasterPages.Add(new ObjectHeader(typeof(WebPanel).GUID, item.QualifiedName.ToString(), item.ObjectDescription));
                                    }
                                }
                            }
                        }
                    }
                }
                return m_MasterPages;
            }
        }

        /// <summary>
        /// Backing cache for ActualMasterPages; null until the first read.
        /// </summary>
        [XmlIgnore]
        List<ObjectHeader> m_MasterPages;

        public ObjectHeader GetMasterPage(string name)
        {
            // Compares master page names without regard to case and returns null when none
            // matches.
            return ActualMasterPages.FirstOrDefault(x => string.Compare(x.Name, name, true) == 0);
        }

        public ObjectHeader GetMasterPageAt(int pos)
        {
            return ActualMasterPages[pos];
        }

        /// <summary>
        /// Throws on an empty list; MasterPageName checks Count before it reads this property.
        /// </summary>
        public ObjectHeader DefaultMasterPage => ActualMasterPages[0];

        public int GetMasterPagePosition(ObjectHeader masterPage)
        {
            // A null argument gives -1, the same result as a master page that is not found;
            // matching uses ObjectHeader.Equals.
            if (masterPage == null)
                return -1;
            return ActualMasterPages.FindIndex(x => masterPage.Equals(x));
        }

        public bool HasMasterPage(ObjectHeader masterPage)
        {
            return GetMasterPagePosition(masterPage) >= 0;
        }

        #endregion

        public Theme()
        {
            // Starts every list empty, so lookups and the Colors.Count check in ActualColors work
            // on a theme created with new.
            ColorSchemes = new List<ColorSchemeDescription>();
            ItemsGroups = new List<ItemsGroup>();
            Images = new List<ImageDescription>();
            WebLayoutSets = new List<WebLayoutSet>();
            Colors = new List<ThemeColor>();
        }

    }
}
