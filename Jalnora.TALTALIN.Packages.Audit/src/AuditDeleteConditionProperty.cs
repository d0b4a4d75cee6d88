/*
 * Keeps a single shared string property for the audit delete condition, created in the static
 * constructor and exposed through Instance and its Definition. A nested resolver makes the
 * condition's visibility depend on the delete-audit property by naming that property.
 */
using System
	.Runtime.CompilerServices;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;

using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public partial class AuditDeleteConditionProperty : Property<string>
	{
		private static AuditDeleteConditionProperty m_AuditDeleteCondition;

		public static AuditDeleteConditionProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_AuditDeleteCondition; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static AuditDeleteConditionProperty()
		{
			// Runs once before any static member is used, so Instance and PropertyDefinition
			// always return this same object.
			m_AuditDeleteCondition = new AuditDeleteConditionProperty();
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_AuditDeleteCondition.Definition; }
		}

		/// <summary>
		/// The delete condition is shown only when the delete-audit property named here is enabled.
		/// </summary>
		public class DeleteConditionVisibleResolver : Resolvers.AuditConditionVisibleResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			protected override string EnablePropertyName()
			{
				// Returns the delete-audit property's name, not its value.
				return AuditDeleteProperty.Instance.Name;
			}
		}
	}
}
