/*
 * Builds each audited table's insert-trigger name from a pattern string stored as a property. A
 * single static instance, created by the static constructor, exposes the property definition. The
 * table-aware GetValue fetches the pattern from an object's property bag and fills in the table
 * name. The public nested resolver defaults the pattern to "<Table>InsertTrigger" and accepts only
 * non-empty strings.
 */
using System;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using LanviRa.Utils;
using Jalnora.Architecture.Common.Packages;

namespace Jalnora.TALTALIN.Packages.Audit
{
    /// <summary>
    /// Represents the trigger pattern for audited tables of type Insert
    /// </summary>
    public class InsertTriggerNameStructureProperty : Property<string>
    {
        #region instance

        /// <summary>
        /// Set only by the static constructor, so every caller of Instance shares this object.
        /// </summary>
        private static readonly InsertTriggerNameStructureProperty m_InsertTriggerNameStructureProperty;

        static InsertTriggerNameStructureProperty()
        {
            m_InsertTriggerNameStructureProperty = new InsertTriggerNameStructureProperty();
        }

        /// <summary>
        /// Gets the singleton instance
        /// </summary>
        public static InsertTriggerNameStructureProperty Instance
        {
            get
            {
                return m_InsertTriggerNameStructureProperty;
            }
        }

        /// <summary>
        /// Gets the property definition.	
        /// </summary>
        public static new PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }

        #endregion

        /// <summary>
        /// Replaces each "&lt;Table&gt;" occurrence, matching case exactly, with the table's name.
        /// For a table named Orders the default pattern yields "OrdersInsertTrigger", and a pattern
        /// lacking the placeholder gives the same name for every table.
        /// </summary>
        public string GetValue(Jalnora.Common.Properties.IPropertyBag kbobject, Table table)
        {
            return GetValue(kbobject).Replace("<Table>", table.Name);
        }

        public class PropertyResolver : IDefaultResolver, IValidResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = "<Table>InsertTrigger";
                return true;
            }

            public bool IsValid(Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
            {
                // Rejects non-strings as well as null or empty strings, keeping the pattern
                // non-blank.
                return (value is string && !String.IsNullOrEmpty((string)value));
            }

            public string[] GetDependencies()
            {
                // The default and validity rules read no other property, so the shared empty list
                // from ResolverHelper is returned.
                return ResolverHelper.NoDependencies;
            }
        }
    }
}
