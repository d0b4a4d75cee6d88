/*
 * Exposes one shared string-valued datastore property and its definition through static accessors
 * that read the same static field.
 */
using System.Runtime.CompilerServices;

using Jalnora.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class DataStoreSchemaProperty : DatastoreProperty<string>
    {
        private static DataStoreSchemaProperty m_DatastoreSchemaProperty;

        public static DataStoreSchemaProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)] get { return DataStoreSchemaProperty.m_DatastoreSchemaProperty; } }

        public static PropDefinition PropertyDefinition { [MethodImpl(MethodImplOptions.NoInlining)] get {
            return DataStoreSchemaProperty.m_DatastoreSchemaProperty.Definition;
        } }

        /// <summary>
        /// The static constructor runs before any static member is first used, so Instance and
        /// PropertyDefinition find the field already set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static DataStoreSchemaProperty()
        {
            DataStoreSchemaProperty.m_DatastoreSchemaProperty = new DataStoreSchemaProperty();
        }
    }
}
