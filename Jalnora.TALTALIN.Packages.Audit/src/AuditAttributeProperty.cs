/*
 * Defines a shared boolean property for transaction attributes. Its nested resolvers derive its
 * default, visibility and read-only state from the owning TransactionAttributeProperties reached
 * through the property bag. When there is no such owner, the property is hidden and read-only and
 * gets no default. Otherwise TALTALINAuditHelpers.AuditableAttribute drives both the default and
 * whether it can be edited.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts.Structure;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
    public class AuditAttributeProperty : Property<bool>
    {
        private static AuditAttributeProperty m_Instance;

        public static AuditAttributeProperty Instance
        {
            get { return m_Instance; }
        }
        public static PropDefinition PropertyDefinition
        {
            get { return m_Instance.Definition; }
        }
        static AuditAttributeProperty()
        {
            m_Instance = new AuditAttributeProperty();
        }
        class resolvers : IDefaultResolver, IVisibleResolver, IReadOnlyResolver
        {
            static string[] dependencies = { "ATTCUSTOMTYPE" };

            public string[] GetDependencies()
            {
                return dependencies;
            }
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                var trnAttribute = trnAtt(properties);
                if (trnAttribute == null)
                {
                    value = false;
                    // Returning false signals that no default was supplied; value is still
                    // assigned because an out parameter must be set.
                    return false;
                }
                value = TALTALINAuditHelpers.AuditableAttribute(trnAttribute.Attribute);
                return true;
            }
            public bool IsVisible(IPropertyBag properties)
            {
                return trnAtt(properties) != null;
            }
            public bool IsReadOnly(IPropertyBag properties)
            {
                var trnAttribute = trnAtt(properties);
                if (trnAttribute == null) return true; // No access to TransactionAttributeProperties -> ReadOnly
                if (trnAttribute.Attribute.IsKey) return true; // Keys are always the same in level and subtypes; so always readonly
                // A non-key attribute is editable only when it is auditable, which matches the
                // default computed above.
                return !TALTALINAuditHelpers.AuditableAttribute(trnAttribute.Attribute);
            }
            TransactionAttributeProperties trnAtt(IPropertyBag bag)
            {
                // The as cast yields null when the bag's owner is not a
                // TransactionAttributeProperties, the case every resolver checks first.
                return AuditAttributeProperty.m_Instance.Owner(bag) as TransactionAttributeProperties;
            }
        }
    }
}
