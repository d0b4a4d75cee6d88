using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Drawing;
using LanviRa.Utils;
using ImportExport;


namespace LanviRa.Utils.DesignSystemCfg
{
    [XmlRootAttribute("DesignSystemCfg")]
    public class DesignSystemCfg
    {
        // themes is a List<T> of DscTheme (Design System Theme objects)
        [XmlArrayAttribute("themes")]
        [XmlArrayItemAttribute("theme")]
        public List<DscTheme> Themes = new List<DscTheme>();

        // images is a List<T> of Image (Design System Image definition objects)
        [XmlArrayAttribute("images")]
        [XmlArrayItemAttribute("image")]
        public List<Image> Images = new List<Image>();

        // additionalFonts is a List<T> of AdditionalFont (Design System list of Font definition objects)
        [XmlArrayAttribute("additionalFonts")]
        [XmlArrayItemAttribute("font")]
        public List<AdditionalFont> AdditionalFonts = new List<AdditionalFont>();

        // Define the file that holds the Design System CFG Settings
        // as a Design System Object (part of the total Design System)
        [XmlIgnore()]
        private static readonly string DesignSystemCfgXpzName = Path.Combine(Constants.ToolsDirectory, "DesignSystemConfigurationWizard", "DesignSystemCfg.xpz");

        // Defines the XML definition this CFG file will be serialized to
        [XmlIgnore()]
        public static readonly string DesignSystemCfgXmlName = Path.Combine(Constants.ToolsDirectory, "DesignSystemConfigurationWizard", "DesignSystemCfg.metadata.xml");

        #region DesignSystemCfg Object XPZ File Access

        #region Design System Resource XPZ File Access

        private static Xpz m_xpz;

        [XmlIgnore()]
        public static Xpz Xpz
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (m_xpz == null)
                {
                    m_xpz = new Xpz(DesignSystemCfgXpzName);
                }
                return m_xpz;
            }
        }

        #endregion //Design System Resource XPZ File Access

        // m_designSystemCfg holds the Design System CFG values
        // deserialized from the metadata XML file
        private static DesignSystemCfg m_designSystemCfg;

        /// <summary>
        /// Deserializes the DesignSystemCfg structure
        /// </summary>
        public static DesignSystemCfg Instance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The file is read only on first access and the result is cached for the life of
                // the process. If the file is missing or malformed, the exception propagates and
                // the next access tries again, because the field stays null.
                if (m_designSystemCfg == null)
                {
                    XmlSerializer x = new XmlSerializer(typeof(DesignSystemCfg));
                    // Unknown names are routed to the handlers below so that older element and
                    // attribute names still map onto current members. Anything they do not accept
                    // becomes a warning, and deserialization carries on.
                    x.UnknownAttribute += new XmlAttributeEventHandler(DesignSystemCfg_UnknownAttribute);
                    x.UnknownElement += new XmlElementEventHandler(DesignSystemCfg_UnknownElement);
                    using (var reader = new StreamReader(DesignSystemCfgXmlName))
                    {
                        // The "as" cast yields null if the root is not a DesignSystemCfg, and the
                        // theme loop below would then throw.
                        m_designSystemCfg = x.Deserialize(reader) as DesignSystemCfg;
                    }

                    foreach (DscTheme theme in m_designSystemCfg.Themes)
                    {
                        // When deserializing, the ColorSchemes of a theme have the wrong type of color definition
                        foreach (ColorScheme colorScheme in theme.ColorSchemes)
                        {
                            // Deserialization leaves each color scheme with the wrong kind of
                            // color definition, so every scheme in a theme is pointed at that
                            // theme's ActualColors. All schemes of one theme then share that
                            // single definition object.
                            colorScheme.ColorsDefinition = theme.ActualColors;
                        } //foreach ColorScheme
                    } //foreach Theme
                } //if m_designSystemCfg == null

                return m_designSystemCfg;
            } //get
        } //DesignSystemCfg Instance

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Deserialize_UnknownElement(XmlElementEventArgs xmlElement)
        {
            switch (xmlElement.ObjectBeingDeserialized)
            {
                // Older files store a property/value pair as tuple-style Item1/Item2 elements,
                // which are mapped onto PropertyName and Value here.
                case Settings.DesignSystemConfigurationWizard.MasterPagePropertyValue d:
                    {
                        if (xmlElement.Element.Name == "Item1") { d.PropertyName = (string)xmlElement.Element.InnerText; break; }
                        if (xmlElement.Element.Name == "Item2") { d.Value = (string)xmlElement.Element.InnerText; break; }
                        break;
                    }
                case Settings.DesignSystemConfigurationWizard d:
                    {
                        // The older selectedThemeName element sets both the actual and the
                        // selected theme name, so the two start out equal.
                        if (xmlElement.Element.Name == "selectedThemeName")
                        {
                            d.ActualThemeName = (string)xmlElement.Element.InnerText;
                            d.SelectedThemeName = (string)xmlElement.Element.InnerText;
                            break;
                        }
                        return false;
                    }
                case Settings.DesignSystemConfigurationWizard.MasterPageItemValue d:
                    {
                        // A Properties element under an item value is accepted and dropped without
                        // a warning.
                        if (xmlElement.Element.Name == "Properties") { break; }
                        return false;
                    }
                default: { return false; }

            }

            // Returning true marks the element as handled and suppresses the warning; false lets
            // the caller report it.
            return true;

        }   //end DesignSystemCfg_UnknownElement


        /// <summary>
        /// <para> Method to handle deserializing anomalies
        /// </para>
        /// <para> This method will only be called with an Unexpected Attribute
        /// </para>
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Deserialize_UnknownAttribute(XmlAttributeEventArgs xmlAttribute)
        {
            switch (xmlAttribute.ObjectBeingDeserialized)
            {
                case HtmlColorMap htmlColorMap:
                    {
                        // selectedHtml is accepted but ignored, so only the original and current
                        // colors are carried over.
                        if (xmlAttribute.Attr.Name == "selectedHtml")
                        {
                            break;
                        }

                        // Old attributes hold a single color, but the map now keeps one state per
                        // color variant. An empty map is first filled with one state per
                        // ColorVariant option, so that a default state exists to receive the
                        // value.
                        if (!htmlColorMap.ColorStates.Any())
                        {
                            foreach (string colorVariant in DesignSystemOptions.Definitions.ColorVariant.OptionValues)
                            {
                                // Note that the Color State gets added to the end of the collection.
                                htmlColorMap.ColorStates.Add(new HtmlColorMap.ColorState() { ColorVariant = (string)colorVariant });
                            } //foreach	
                        }

                        // The old value goes into the default state. For example,
                        // currentHtml="#FF0000" sets both the stored and the selected color of
                        // that state to "#FF0000".
                        HtmlColorMap.ColorState colorState = htmlColorMap.GetDefaultColorState();
                        if (xmlAttribute.Attr.Name == "originalHtml") colorState.DefaultHtmlColor = (string)xmlAttribute.Attr.Value;
                        else if (xmlAttribute.Attr.Name == "currentHtml")
                        {
                            colorState.StoredHtmlColor = (string)xmlAttribute.Attr.Value;
                            colorState.SelectedHtmlColor = (string)xmlAttribute.Attr.Value;
                        }
                        else return false;
                        break;
                    }
                case Settings.DesignSystemConfigurationWizard.SizableElement sizableElement:
                    {
                        // className is the older name for Name. value goes into the default option
                        // value. classPropertyName is accepted and dropped.
                        if (xmlAttribute.Attr.Name == "className") sizableElement.Name = (string)xmlAttribute.Attr.Value;
                        else if (xmlAttribute.Attr.Name == "value") ((Settings.DesignSystemConfigurationWizard.SavedValue.OptionValue)sizableElement.DefaultOptionValue()).Value = (string)xmlAttribute.Attr.Value;
                        else if (xmlAttribute.Attr.Name != "classPropertyName") return false;
                        break;
                    }
                case Settings.DesignSystemConfigurationWizard.LayoutItem layoutItem:
                    {
                        if (xmlAttribute.Attr.Name == "value") ((Settings.DesignSystemConfigurationWizard.SavedValue.OptionValue)layoutItem.DefaultOptionValue()).Value = (string)xmlAttribute.Attr.Value;
                        else if (xmlAttribute.Attr.Name == "customValue") bool.TryParse((string)xmlAttribute.Attr.Value, out ((Settings.DesignSystemConfigurationWizard.SavedValue.OptionValue)layoutItem.DefaultOptionValue()).CustomValue);
                        else return false;
                        break;
                    }
                default: { return false; }

            }

            return true;

        }   //end DesignSystemCfg_UnknownAttribute

        private static void DesignSystemCfg_UnknownElement(
          object sender,
          XmlElementEventArgs e)
        {
            // Handled elements produce no output; only unrecognized ones are reported, together
            // with the metadata file path.
            if (Deserialize_UnknownElement(e))
                return;
            TALTALINOutput.Warning("Unexpected element \"" + e.Element.Name + "\" loading \"" + DesignSystemCfgXmlName + "\"", null);
        }

        private static void DesignSystemCfg_UnknownAttribute(
          object sender,
          XmlAttributeEventArgs e)
        {
            if (Deserialize_UnknownAttribute(e))
                return;
            TALTALINOutput.Warning("Unexpected attribute " + e.Attr.Name + "=\"" + e.Attr.Value + "\" loading \"" + DesignSystemCfgXmlName + "\"", null);
        }

        #endregion //DesignSystemCfg Object XPZ File Access

        /// <summary>
        /// Find the matching theme from the Design System Configration object.
        /// The name comparison ignores uppercase/lowercase differences
        /// when seeking the theme name
        /// </summary>
        /// <param name="themeName"></param>
        /// <returns></returns>
        public static DscTheme GetTheme(string themeName)
        {
            // The comparison ignores case, and the first match in list order wins when names
            // differ only by case. The result is null when no theme matches. Calling this triggers
            // loading of the metadata file if it has not been loaded yet.
            return Instance.Themes.FirstOrDefault(x => string.Compare(x.Name, themeName, true) == 0);
        }

        /// <summary>
        /// Find the index of the matching theme from the Design System Configration object.
        /// The name comparison ignores uppercase/lowercase differences
        /// when seeking the theme name
        /// </summary>
        /// <param name="themeName"></param>
        /// <returns></returns>
        public static int GetThemeIndex(string themeName)
        {
            // This uses the same case-insensitive rule as GetTheme and returns -1 when no theme
            // matches, so the index lines up with Instance.Themes.
            return Instance.Themes.FindIndex(x => string.Compare(x.Name, themeName, true) == 0);
        }

        [XmlIgnore()]
        public static readonly string DesignSystemObjectIconPath = Path.Combine(Constants.ToolsDirectory, "DesignSystemConfigurationWizard", "DesignSystemObject.ico");
    }
}
