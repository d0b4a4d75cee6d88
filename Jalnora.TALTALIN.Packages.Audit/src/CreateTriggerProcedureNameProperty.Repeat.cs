/*
 * Builds the name of a trigger procedure from a template string. The template is read from the
 * global settings through the single shared instance. Its "<Trigger>" placeholder becomes the
 * trigger name that the audit DBMS context gives for a table and operation, and its "<Command>"
 * placeholder becomes the action text. The static constructor sets the default template and
 * creates that instance before any member is used. The nested resolver supplies the default and
 * accepts only non-empty strings.
 */
using System.Runtime.CompilerServices;
using Jalnora.Common.Properties;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.K2BAudit.Entities;

namespace Jalnora.TALTALIN.Packages.Audit
{
    public partial class CreateTriggerProcedureNameProperty : Property<string>
    {
        static CreateTriggerProcedureNameProperty()
        {
            // With this default, a trigger name "TRG_A" and an action "Insert" produce
            // "TRG_AInsert", because the two placeholders sit side by side.
            Default = "<Trigger><Command>";
            m_CreateTriggerProcedureNameProperty = new CreateTriggerProcedureNameProperty();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetValue(Table table, string action, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation)
        {
            // A null table returns an empty name before the trigger-name lookup is reached.
            if (table == null)
            {
                return "";
            }
            // The template is read through Instance rather than this, so every caller gets the
            // value stored on the global settings. The two replacements then run in order: trigger
            // first, then command.
            return Instance.GetValue(Settings.Instance).Replace("<Trigger>", Context.AuditDBMS.TriggerName(table, operation)).Replace("<Command>", action);
        }

        public static CreateTriggerProcedureNameProperty Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_CreateTriggerProcedureNameProperty;
            }
        }

        public static PropDefinition PropertyDefinition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (PropDefinition)m_CreateTriggerProcedureNameProperty.Definition;
            }
        }

        public class PropertyResolvers : IDefaultResolver, IValidResolver
        {
            public string[] GetDependencies()
            {
                return ResolverHelper.NoDependencies;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = Default;
                return true;
            }

            public bool IsValid(IPropertyBag propertyBag, object value)
            {
                // Rejects null, values that are not strings, and the empty string.
                return value is string && !string.IsNullOrEmpty(value as string);
            }
        }
    }
}
