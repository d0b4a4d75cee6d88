/*
 * Exposes one shared directory property stored in the Settings singleton, read and written through
 * static helpers, with each write followed by a save. Its nested resolvers accept a null value, an
 * empty path or the path of an existing directory. They show the property only when the knowledge
 * base acts as an analyzer for auditing or for activity logging.
 */
using Jalnora.K2BAudit.Entities;
using Settings = Jalnora.TALTALINAudit.Entities.Settings;
using LanviRa.Utils;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.TALTALIN.Packages.Audit
{
  public class AuditedKbDirectoryProperty : DirectoryProperty
    {
        private static AuditedKbDirectoryProperty m_instance;

        static AuditedKbDirectoryProperty()
        {
            m_instance = new AuditedKbDirectoryProperty();
        }

        #region Instance methods
        public static AuditedKbDirectoryProperty Instance
        {
            get { return m_instance; }
        }
        #endregion
        #region Property methods
        public static PropDefinition PropertyDefinition
        {
            get { return m_instance.Definition; }
        }

        public static string GetStringValue()
        {
            return Instance.GetStringValue(Settings.Instance);
        }
        public static void SetStringValue(string value)
        {
            Instance.SetStringValue(Settings.Instance, value);
            // Saves the settings on every call, even when the value is unchanged.
            Settings.Instance.Save();
        }
        #endregion

        #region Resolvers

        public class PropertyResolvers : IValidResolver, IVisibleResolver
        {
            static public string[] depends = 
				{
					KnowledgeBaseRoleProperty.Instance.Name
				};

            public string[] GetDependencies()
            {
                return depends;
            }


            public bool IsValid(IPropertyBag propertyBag, object value)
            {
                DirectoryType directory;
                // Null is valid, and a value of another type fails before Location is read, so the
                // cast below cannot throw.
                if (value == null)
                    return true;
                else if (!(value is DirectoryType))
                    return false;
                else
                    directory = (DirectoryType)value;

                string dir = directory.Location;

                if (string.IsNullOrEmpty(dir))
                    return true;

                // For example, a location naming a folder that no longer exists returns false,
                // while an empty location already returned true above.
                return System.IO.Directory.Exists(dir);
            }

            public bool IsVisible(IPropertyBag properties)
            {
                AuditKnowledgebaseRole role = KnowledgeBaseRoleProperty.Instance.GetValue(properties);
                ActivityLogKnowledgebaseRole logRole = ActivityLogKbRoleProperty.Instance.GetValue(properties);
                // Either role set to Analyzer is enough. The Audited and Logged roles that show
                // the analyzer directory property leave this one hidden.
                return role == AuditKnowledgebaseRole.Analyzer || logRole == ActivityLogKnowledgebaseRole.Analyzer;
            }
        }

        #endregion
    }
}
