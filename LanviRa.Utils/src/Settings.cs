/*
 * Reads and writes typed settings objects as XML elements inside a user settings document, which
 * subclasses load and save through LoadUserSettings and SaveUserSettings. An instance remembers an
 * element name and an optional Name attribute value. GetSettingsNode turns these into an XPath
 * query that finds the first matching element anywhere in the document. GetSettings deserializes
 * that element with XmlSerializer and falls back to the default of T. SetSettings replaces the
 * element with a fresh serialization and saves the whole document, skipping the save when the
 * stored value already equals the new one. Each call loads the document again, so no settings
 * content is kept between calls.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace LanviRa.Utils
{
    public abstract partial class Settings
    {
        /// <summary>
        /// Window state stored under a Name attribute, so GetSettingsNode can find it by that name.
        /// Position becomes a child element.
        /// </summary>
        public struct FormSettings
        {
            [XmlAttribute]
            public string Name;
            [XmlElement]
            public FormPosition Position;
        }

        /// <summary>
        /// Every field is written as an attribute of the Position element. Because this is a
        /// struct, two positions compare equal field by field.
        /// </summary>
        public struct FormPosition
        {
            [XmlAttribute]
            public bool Maximized;
            [XmlAttribute]
            public bool Minimized;
            [XmlAttribute]
            public int LocationX;
            [XmlAttribute]
            public int LocationY;
            [XmlAttribute]
            public int Height;
            [XmlAttribute]
            public int Width;
        }

        public const string PatternInstanceTemplateEditor = "PatternInstanceTemplateEditor";
        public const string DesignSystemConfigurationFormName = "DesignSystemConfiguration";
        public const string WebPanelDesignerTemplateEditor = "WebPanelDesignerTemplateEditor";
        public const string MobileDesignSystemConfigurationFormName = "MobileDesignSystemConfigurationForm";
        public const string ActivityLogItemsEditorFormName = "ActivityLogItemsEditor";

        public static readonly XmlQualifiedName EmptyQualifiedName;
        public static readonly XmlQualifiedName DotNetFrameworkQualifiedName;
        public static readonly XmlSerializerNamespaces EmptyNamespaces;
        public static readonly XmlSerializerNamespaces DotNetNamespaces;
        public readonly string ElementName;
        public readonly string NameAttributeValue;

        public static readonly FormSettings EmptyFormSettings;

        static Settings()
        {
            EmptyQualifiedName = new XmlQualifiedName("", "");
            EmptyFormSettings = new FormSettings();
            // Maps the prefix dnf to the XML Schema instance namespace.
            DotNetFrameworkQualifiedName = new XmlQualifiedName("dnf", XmlSchema.InstanceNamespace);
            // An empty prefix mapped to an empty namespace. Passing this to Serialize keeps the
            // serializer from writing its default xsi and xsd namespace declarations.
            EmptyNamespaces = new XmlSerializerNamespaces(new XmlQualifiedName[] { EmptyQualifiedName });
            DotNetNamespaces = new XmlSerializerNamespaces(new XmlQualifiedName[] { DotNetFrameworkQualifiedName, EmptyQualifiedName });
        }

        public abstract XmlDocument LoadUserSettings();
        public abstract void SaveUserSettings(XmlDocument settings);


        /// <summary>
        /// Without a Name value, lookups match the first element called ElementName, whatever its
        /// attributes.
        /// </summary>
        public Settings(string elementName)
        {
            this.ElementName = elementName;
        }

        public Settings(string elementName, string nameAttributeValue) : this(elementName)
        {
            this.NameAttributeValue = nameAttributeValue;
        }

        public T GetSettings<T>()
        {
            return GetSettings<T>(ElementName, NameAttributeValue, LoadUserSettings());
        }

        public static T GetSettings<T>(string elementName, string nameAttributeValue, XmlDocument allSettings)
        {
            T settings = default(T);
            XmlNode settingsNode = GetSettingsNode(elementName, nameAttributeValue, allSettings);
            // A missing node gives null, which fails this test, so the default of T is returned.
            // For FormSettings that default has every field zero, false or null, like
            // EmptyFormSettings.
            if ((settingsNode is XmlElement))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(T));
                deserializer.UnknownAttribute += Deserializer_UnknownAttribute;
                deserializer.UnknownElement += Deserializer_UnknownElement;
                try
                {
                    // ReadSubtree limits the reader to the found element, so the serializer treats
                    // it as the root. Its name must match the root name XmlSerializer expects for
                    // T, which is FormSettings by default for that struct. Otherwise Deserialize
                    // throws InvalidOperationException and the default is returned.
                    settings = (T)(deserializer.Deserialize(settingsNode.CreateNavigator().ReadSubtree()));
                }
                catch (InvalidOperationException)
                {
                    //Error de Deserialize. elemento mal formado. ok pasx. el user no va a tener esos datos.
                }
            }
            return settings;
        }

        /// <summary>
        /// Offer an unknown XML part to the design-system configuration; it sets accepted when it
        /// takes the part. Without the design-system classes in the build, nothing accepts it.
        /// </summary>
        static partial void DesignSystemDeserializeUnknownElement(XmlElementEventArgs e, ref bool accepted);
        static partial void DesignSystemDeserializeUnknownAttribute(XmlAttributeEventArgs e, ref bool accepted);

        /// <summary>
        /// An unknown part does not stop deserialization. It is only reported as a warning, unless
        /// the design-system partial method accepts it.
        /// </summary>
        static private void Deserializer_UnknownElement(object sender, XmlElementEventArgs e)
        {
            bool accepted = false;
            DesignSystemDeserializeUnknownElement(e, ref accepted);
            if (!accepted)
            {
                TALTALINOutput.Warning("Unexpected element \"" + e.Element.Name + "\" loading version settings.");
            }
        }

        static private void Deserializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
            bool accepted = false;
            DesignSystemDeserializeUnknownAttribute(e, ref accepted);
            if (!accepted)
            {
                TALTALINOutput.Warning("Unexpected attribute " + e.Attr.Name + "=\"" + e.Attr.Value + "\" loading version settings.");
            }
        }

        public void SetSettings<T>(T newValue)
        {
            SetSettings<T>(ElementName, NameAttributeValue, newValue, LoadUserSettings());
        }

        private void SetSettings<T>(string elementName, string nameAttributeValue, T newValue, XmlDocument allSettings)
        {
            XmlNode existingNode = GetSettingsNode(elementName, nameAttributeValue, allSettings);
            if (existingNode != null)
            {
                T settings;
                // No unknown-part handlers are attached to this read, so it raises no warnings.
                XmlSerializer deserializer = new XmlSerializer(typeof(T));
                try
                {
                    settings = (T)(deserializer.Deserialize(existingNode.CreateNavigator().ReadSubtree()));
                }
                catch (InvalidOperationException)
                {
                    //Error de Deserialize. elemento mal formado. ok pasx. el user no va a tener esos datos.
                    settings = default(T);
                }
                // For struct types, Equals compares field values. Storing the same window position
                // twice therefore leaves the document untouched and skips SaveUserSettings.
                if (newValue.Equals(settings))
                {
                    return;
                }
                // RemoveChild on the root expects the found node to be a direct child of the
                // document element.
                allSettings.DocumentElement.RemoveChild(existingNode);
            }

            // Fragment conformance with no XML declaration lets the serializer write a single
            // element into the existing document, rather than a standalone document.
            XmlWriterSettings writerSettings = new XmlWriterSettings() { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment, NamespaceHandling = NamespaceHandling.OmitDuplicates, WriteEndDocumentOnClose = false };
            // AppendChild returns a writer that adds the written element as the last child of the
            // root, so a replaced setting moves to the end.
            using (XmlWriter newSettings = XmlWriter.Create(allSettings.DocumentElement.CreateNavigator().AppendChild(), writerSettings))
            {
                newSettings.WriteWhitespace("");
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(newSettings, newValue, EmptyNamespaces);
            }
            // The whole document is saved, including every other settings element loaded at the
            // start of this call.
            SaveUserSettings(allSettings);
        }

        public static XmlNode GetSettingsNode(string elementName, string nameAttributeValue, XmlDocument settings)
        {
            XmlNode settingsNode;
            if (nameAttributeValue != null)
            {
                // With elementName FormSettings and name DesignSystemConfiguration, the query is
                // //FormSettings[@Name='DesignSystemConfiguration']. It returns the first match in
                // document order, or null when none exists.
                settingsNode = settings.SelectSingleNode("//" + elementName + "[@Name='" + nameAttributeValue + "']");
            }
            else
            {
                settingsNode = settings.SelectSingleNode("//" + elementName);
            }
            return settingsNode;
        }
    }
}
