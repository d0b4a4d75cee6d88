/*
 * Keeps per-user settings in one XML file in the roaming application data folder, overriding the
 * load and save steps of Settings. All instances share the same file path whatever element name
 * they are built with.
 */
using System;
using System.IO;
using System.Xml;

namespace LanviRa.Utils
{
    public class UserSettings : Settings
    {
        private static readonly string SettingsFileName;      
        static UserSettings()
        {
            // The path is resolved once, the first time the type is used.
            SettingsFileName = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "LanviRaSettings.xml");
        }
        public UserSettings(string elementName) : base(elementName)
        { }
        public UserSettings(string elementName, string nameAttributeValue) : base(elementName, nameAttributeValue)
        { }
        public override XmlDocument LoadUserSettings()
        {
 
            // Any load failure, whether a missing file or bad XML, gives an empty document with a
            // LanviRaSettings root, so callers always get a root element.
            try
            { 
                XmlDocument userSettingsFile = new XmlDocument();           
                userSettingsFile.Load(SettingsFileName);
                return userSettingsFile;
            }
            catch (Exception)
            {
                XmlDocument userSettingsFile = new XmlDocument();
                userSettingsFile.AppendChild(userSettingsFile.CreateElement("LanviRaSettings"));
                return userSettingsFile;
            }
        }

        public override void SaveUserSettings(XmlDocument settings)
        {            
            // This overwrites the whole file with the given document. Unlike loading, any write
            // failure propagates to the caller.
            settings.Save(SettingsFileName);
        }
    }
}
