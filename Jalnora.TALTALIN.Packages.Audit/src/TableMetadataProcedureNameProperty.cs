/*
 * Derives each audited table's metadata procedure name from a pattern string stored as a property,
 * using one shared instance. The table-aware GetValue substitutes the table name into the pattern
 * read from a property bag. The private resolver defaults the pattern to "<Table>AuditMetadata"
 * and rejects empty values. It also shows the property only when the audited-role visibility rule
 * passes and the attribute-descriptions setting is on.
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
    /// Represents the procedure name
    /// </summary>
    public class TableMetadataProcedureNameProperty : Property<string>
    {
        #region instance

        /// <summary>
        /// Created once by the static constructor; readonly keeps Instance returning this object.
        /// </summary>
        private static readonly TableMetadataProcedureNameProperty m_TableMetadataProcedureNameProperty;

        static TableMetadataProcedureNameProperty()
        {
            m_TableMetadataProcedureNameProperty = new TableMetadataProcedureNameProperty();
        }

        /// <summary>
        /// Gets the singleton instance
        /// </summary>
        public static TableMetadataProcedureNameProperty Instance
        {
            get
            {
                return m_TableMetadataProcedureNameProperty;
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
        /// Gets the procedure name for the given table
        /// </summary>
        public string GetValue(Jalnora.Common.Properties.IPropertyBag kbobject, Table table)
        {
            // All "<Table>" occurrences are replaced case-sensitively. For a table named Invoice
            // and the default pattern, the result is "InvoiceAuditMetadata".
            return GetValue(kbobject).Replace("<Table>", table.Name);
        }

        /// <summary>
        /// Local resolver that controls the default value, validity and visibility of the property
        /// </summary>
        private class LocalResolvers : IDefaultResolver, IValidResolver, IVisibleResolver
        {
            /// <summary>
            /// Names the two properties that IsVisible reads, so the dependencies reported match
            /// the inputs of the visibility rule.
            /// </summary>
            private static readonly string[] depends;

            public string[] GetDependencies()
            {
                return depends;
            }

            static LocalResolvers()
            {
                depends = new string[]
                    {
                        KnowledgeBaseRoleProperty.Instance.Name, AuditSetAttributesDescriptionsProperty.Instance.Name
                    };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // Both checks must pass. Because of &&, the attribute-descriptions value is read
                // only when the role rule has already allowed visibility.
                return KnowledgeBaseRoleProperty.IsVisibleWhenAuditedRole.IsVisible(properties) && AuditSetAttributesDescriptionsProperty.Instance.GetValue(properties);
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = "<Table>AuditMetadata";
                return true;
            }

            public bool IsValid(Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
            {
                // A non-string, null or empty value is invalid, so the pattern always has content.
                return (value is string && !String.IsNullOrEmpty((string)value));
            }
        }
    }
}
