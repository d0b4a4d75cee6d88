/*
 * Keeps settings XML as a string property of the active version: loading parses that string into
 * an XmlDocument, and saving writes the document back into the property and then saves the
 * version.
 */
using System;
using System.IO;
using System.Xml;
using Jalnora.Common.Properties;

namespace LanviRa.Utils
{
    public class VersionSettings : Settings
    {
        public VersionSettings(string elementName) : base(elementName)
        {
        }

        public VersionSettings(string elementName, string nameAttributeValue) : base(elementName, nameAttributeValue)
        {
        }

        public override XmlDocument LoadUserSettings()
        {
            var settings = new XmlDocument();
            try
            {
                // Any exception from reading or parsing, such as malformed or empty XML, falls
                // through to the catch below.
                settings.LoadXml(PropertiesDefinition.VersionSettingsProperty.Instance.GetValue(Context.ActiveVersion));
            }
            catch (Exception)
            {
                // Falls back to a document holding only an empty root element named after the
                // property.
                settings.AppendChild(settings.CreateElement(PropertiesDefinition.VersionSettingsProperty.Instance.Name));
            }

            return settings;
        }

        public override void SaveUserSettings(XmlDocument settings)
        {
            using (StringWriter stringWriter = new StringWriter())
            {
                settings.Save(stringWriter);
                PropertiesDefinition.VersionSettingsProperty.Instance.SetValue(Context.ActiveVersion, stringWriter.ToString());
            }

            // The version is saved only after the property holds the new string.
            Context.ActiveVersion.Save();
        }
    }
}
