/*
 * Exposes one shared directory property whose value is stored in the Settings singleton. Static
 * helpers read that value, or write it and then save the settings. A nested resolver class checks
 * candidate values and decides visibility from the knowledge-base role and activity-log role
 * properties. It declares the knowledge-base role property as its dependency.
 */
using Jalnora.K2BAudit.Entities;
using Settings = Jalnora.TALTALINAudit.Entities.Settings;
using LanviRa.Utils;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.TALTALIN.Packages.Audit
{
    public class AuditAnalyzerKbDirectoryProperty : DirectoryProperty
    {
        private static AuditAnalyzerKbDirectoryProperty m_instance;

        static AuditAnalyzerKbDirectoryProperty()
        {
            m_instance = new AuditAnalyzerKbDirectoryProperty();
        }

        #region Instance methods
        public static AuditAnalyzerKbDirectoryProperty Instance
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
            // Saving right after the write persists the new path; without it the change stays only
            // in the in-memory settings.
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
                // A null value counts as valid, so clearing the property is accepted. Any object
                // that is not a DirectoryType is rejected before the cast.
                if (value == null)
                    return true;
                else if (!(value is DirectoryType))
                    return false;
                else
                    directory = (DirectoryType)value;

                string dir = directory.Location;

                // An empty location is also accepted, so only a non-empty path must name a
                // directory that exists when validation runs.
                if (string.IsNullOrEmpty(dir))
                    return true;

                return System.IO.Directory.Exists(dir);
            }

            public bool IsVisible(IPropertyBag properties)
            {
                AuditKnowledgebaseRole role = KnowledgeBaseRoleProperty.Instance.GetValue(properties);
                ActivityLogKnowledgebaseRole logRole = ActivityLogKbRoleProperty.Instance.GetValue(properties);
                // Either condition is enough. For example, role Audited shows the property
                // whatever the log role is.
                return role == AuditKnowledgebaseRole.Audited || logRole == ActivityLogKnowledgebaseRole.Logged;
            }
        }
        #endregion
    }
}
