/*
 * Holds the naming pattern for trigger procedures and expands it into a name. The default resolver
 * supplies the pattern "<Trigger><Command>" and accepts any non-empty string as a replacement.
 * GetValue reads the pattern stored on the audit Settings singleton. It then swaps in the DBMS
 * trigger name for the table and operation, qualified or not, plus the given action text.
 */
using System.Runtime.CompilerServices;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Resolvers;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public partial class CreateTriggerProcedureNameProperty : Property<string>
	{
		private static CreateTriggerProcedureNameProperty m_CreateTriggerProcedureNameProperty;

		/// <summary>
		/// The naming pattern the default resolver gives.
		/// </summary>
		private static string Default;

		public static CreateTriggerProcedureNameProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_CreateTriggerProcedureNameProperty; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static CreateTriggerProcedureNameProperty()
		{
			// Set before the instance is created, so the resolver's default is never read
			// uninitialized.
			Default = "<Trigger><Command>";

			m_CreateTriggerProcedureNameProperty = new CreateTriggerProcedureNameProperty();
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_CreateTriggerProcedureNameProperty.Definition; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetValue(Table table, string action, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES operation, bool qualified = true)
		{
			// A missing table yields an empty name instead of a partly expanded pattern.
			if (table == null)
			{
				return string.Empty;
			}

			// The pattern always comes from the Settings singleton, whatever instance this is
			// called on. string.Replace swaps every occurrence. For example, with the default
			// pattern, trigger name TRG and action "Insert", the result is "TRGInsert". A pattern
			// without a placeholder simply leaves that part out.
			return Instance.GetValue(Jalnora.TALTALINAudit.Entities.Settings.Instance).Replace("<Trigger>", qualified 
				? Context.AuditDBMS.TriggerQualifiedName(table, operation)
				: Context.AuditDBMS.TriggerName(table, operation))
			              .Replace("<Command>", action);
		}

		public class PropertyResolvers : IDefaultResolver, IValidResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				// No other property affects the default pattern.
				return ResolverHelper.NoDependencies;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = Default;

				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool IsValid(IPropertyBag propertyBag, object value)
			{
				// Rejects non-strings, null and the empty string, while a whitespace-only pattern
				// passes.
				return value is string && !string.IsNullOrEmpty((string)value);
			}
		}
	}
}
