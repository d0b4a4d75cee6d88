/*
 * Keeps one shared instance of a string datastore property for the user password, built in the
 * static constructor before any static member is first used, and exposes its definition.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public partial class DatastoreUserPasswordProperty : DatastoreProperty<string>
    {
        static DatastoreUserPasswordProperty()
        {
            m_Instance = new DatastoreUserPasswordProperty();
        }

        public static DatastoreUserPasswordProperty Instance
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

        private static DatastoreUserPasswordProperty m_Instance;
    }
}
