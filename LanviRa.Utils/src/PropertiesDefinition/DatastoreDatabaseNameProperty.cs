/*
 * Keeps one shared instance of a string datastore property for the database name, built in the
 * static constructor before any static member is first used, and exposes its definition.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public partial class DatastoreDatabaseNameProperty : DatastoreProperty<string>
    {
        static DatastoreDatabaseNameProperty()
        {
            m_Instance = new DatastoreDatabaseNameProperty();
        }

        public static DatastoreDatabaseNameProperty Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// Hides the base member and returns the singleton's definition.
        /// </summary>
        public new static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }

        private static DatastoreDatabaseNameProperty m_Instance;
    }
}
