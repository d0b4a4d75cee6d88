/*
 * Declares several audit-related property singletons together with their resolvers. Each property
 * creates its instance or instances in a static constructor, returns it through Instance, and
 * exposes its Definition cast to PropDefinition. The not-referenced-attributes property offers a
 * fixed two-item list that maps stored values to display names and back. The unchanged-updates
 * property keeps separate property and preference instances in the same compatibility category.
 * Its resolver makes every object except Settings take its default from the global Settings, and
 * shows the property only when the audited-role check passes and the object is Settings or a
 * Transaction auditing updates. The delete-condition resolver passes the delete-auditing property
 * name to its base resolver.
 */
using System.Collections.Generic;
using Jalnora.Common.Helpers;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Genexus.Common.Enums;
using Jalnora.Architecture.BL.Framework;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Base.Services;
using Jalnora.Genexus.Common.CodeSnippets;
using Jalnora.Architecture.UI.Framework.CodeExplorer;
using Jalnora.Genexus.Common.Services;
using Jalnora.Architecture.UI.Framework.Engines;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Common.Extensions;
using Jalnora.Architecture.UI.Framework.Preferences;
using Jalnora.Architecture.Common.Types;
using Jalnora.Common.Framework.Entities;

using System.Runtime.CompilerServices;
using Jalnora.TALTALIN.Packages.Audit.Resolvers;
using Jalnora.K2BAudit.Entities;
using Jalnora.Genexus.Common;
namespace Jalnora.TALTALIN.Packages.Audit
{
    public partial class AuditSetAttributesDescriptionsProperty : Property<bool>
    {
        static AuditSetAttributesDescriptionsProperty()
        {
            m_AuditSetAttributesDescriptions = new AuditSetAttributesDescriptionsProperty();
        }

        public static AuditSetAttributesDescriptionsProperty Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_AuditSetAttributesDescriptions;
            }
        }

        public static PropDefinition PropertyDefinition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (PropDefinition)m_AuditSetAttributesDescriptions.Definition;
            }
        }
    }

    public partial class AuditNotReferencedAttributesProperty : Property<string>
    {
        private partial class PropertyResolvers : IValuesResolver
        {
            /// <summary>
            /// The list is built once per type and shared by all three lookups below. Its order is
            /// the order GetValues hands back.
            /// </summary>
            static PropertyResolvers()
            {
                Values = new List<ValuesItem>()
                {
                    new ValuesItem(AuditAll, "Audit all attributes"),
                    new ValuesItem(AuditInTransactionOnly, "Audit referenced attributes only")
                };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetNameFromValue(object value)
            {
                // "as" turns a value that is not a string into null, so such a value matches only
                // an item whose stored value is also null.
                string name = value as string;
                foreach (ValuesItem item in Values)
                {
                    // Casting item.Value to string makes == compare the text rather than the
                    // references.
                    if (((string)item.Value == name))
                    {
                        return (string)item.Name;
                    }
                }
                // A value outside the list maps to null instead of throwing.
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetNonExclusiveValuesSupported()
            {
                // Only one value of the list can be chosen at a time.
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public object GetValueFromName(string name)
            {
                object value;
                foreach (ValuesItem item in Values)
                {
                    // A name that matches no item leaves the loop and returns null.
                    if ((item.Name == name))
                    {
                        value = item.Value;
                        return value;
                    }
                }
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            IEnumerable<ValuesItem> IValuesResolver.GetValues(IPropertyBag properties)
            {
                return Values;
            }
        }

        static AuditNotReferencedAttributesProperty()
        {
            m_AuditNotReferencedAttributesProperty = new AuditNotReferencedAttributesProperty();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AuditAllS(IPropertyBag propertiesObject)
        {
            // Reads the bag's value under this property's name. The result is true only when that
            // string equals AuditAll; the other listed value or a missing value gives false.
            return (propertiesObject.GetPropertyValue<string>(m_AuditNotReferencedAttributesProperty.Name) == AuditAll);
        }

        public static AuditNotReferencedAttributesProperty Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_AuditNotReferencedAttributesProperty;
            }
        }

        public static PropDefinition PropertyDefinition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (PropDefinition)m_AuditNotReferencedAttributesProperty.Definition;
            }
        }
    }

    public partial class AuditUnchangedUpdatesProperty : Property<bool>
    {
        static AuditUnchangedUpdatesProperty()
        {
            // Two distinct instances let PropertyDefinition and PreferenceDefinition return
            // separate definitions while both get the same category below.
            m_AuditUnchangedUpdates = new AuditUnchangedUpdatesProperty();
            m_AuditUnchangedUpdatesPreference = new AuditUnchangedUpdatesProperty();
            m_AuditUnchangedUpdates.Category = Constants.AuditPreferencesCompatibilityCategory;
            m_AuditUnchangedUpdatesPreference.Category = Constants.AuditPreferencesCompatibilityCategory;
        }

        private partial class AuditEmptyUpdatesDefaultResolver : IVisibleResolver, IDefaultResolver
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // When the object is Settings itself, the default is a fixed false, so Settings
                // never takes its default from its own value.
                if ((Genexus.Common.Resolvers.ResolverHelper.GetObject(properties) is Settings))
                {
                    value = false;
                    return true;
                }
                // Any other object inherits the current value held by Settings. For example, if
                // Settings holds true, a transaction with no value of its own defaults to true.
                Settings auditSettings = (Settings)Settings.Instance;
                if (auditSettings != null)
                {
                    value = AuditUnchangedUpdatesProperty.Instance.GetValue(auditSettings);
                    return true;
                }
                // With no Settings instance available, no default is supplied and the caller gets
                // false.
                value = null;
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string[] GetDependencies()
            {
                // Lists the update-auditing and knowledge-base-role properties, whose values
                // IsVisible reads.
                return dependencies;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool IsVisible(IPropertyBag properties)
            {
                // The role check takes precedence: if it fails, the property is hidden whatever
                // the object type.
                if (!KnowledgeBaseRoleProperty.IsVisibleWhenAuditedRole.IsVisible(properties))
                {
                    return false;
                }
                // A direct cast throws if the object is not a KBObject. A null object passes the
                // cast, fails both type tests and returns false.
                KBObject kbObject = (KBObject)Genexus.Common.Resolvers.ResolverHelper.GetObject(properties);
                if ((kbObject is Settings))
                {
                    return true;
                }
                if (kbObject is Transaction)
                {
                    // For a transaction, the property is visible only while update auditing is on
                    // in the same property bag.
                    return AuditUpdateProperty.Instance.GetValue(properties);
                }
                // Any object that is neither Settings nor a Transaction never shows this property.
                return false;
            }

            static AuditEmptyUpdatesDefaultResolver()
            {
                // Built from the two properties' Name values, which IsVisible consults.
                dependencies = new string[] { AuditUpdateProperty.Instance.Name, KnowledgeBaseRoleProperty.Instance.Name };
            }
        }

        public static AuditUnchangedUpdatesProperty Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_AuditUnchangedUpdates;
            }
        }

        public static PropDefinition PropertyDefinition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (PropDefinition)m_AuditUnchangedUpdates.Definition;
            }
        }

        public static PropDefinition PreferenceDefinition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (PropDefinition)m_AuditUnchangedUpdatesPreference.Definition;
            }
        }
    }

    public partial class AuditDeleteConditionProperty : Property<string>
    {
        static AuditDeleteConditionProperty()
        {
            m_AuditDeleteCondition = new AuditDeleteConditionProperty();
        }

        public static AuditDeleteConditionProperty Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_AuditDeleteCondition;
            }
        }

        public static PropDefinition PropertyDefinition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (PropDefinition)m_AuditDeleteCondition.Definition;
            }
        }

        public class DeleteConditionVisibleResolver : AuditConditionVisibleResolver
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override string EnablePropertyName()
            {
                // Hands the base resolver the delete-auditing property's name as the property that
                // enables this condition.
                return AuditDeleteProperty.Instance.Name;
            }
        }
    }
}
