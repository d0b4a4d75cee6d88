/*
 * Defines one property over AuditProcedureTypePropertyValues, stored under the
 * AUDIT_PROC_TYPE_PROPERTY key and reached through static Instance and PropertyDefinition
 * accessors.
 */
using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// Marks a procedure the package generated: audit metadata or triggers.
	/// </summary>
	public class AuditProcedureTypeProperty : Property<AuditProcedureTypePropertyValues>
	{
		private static readonly AuditProcedureTypeProperty m_Instance = new AuditProcedureTypeProperty();

		/// <summary>
		/// The constructor is private, so m_Instance, built once at type load, is the only
		/// instance, and every caller shares one definition.
		/// </summary>
		private AuditProcedureTypeProperty() : base(Constants.AUDIT_PROC_TYPE_PROPERTY)
		{
		}

		public static AuditProcedureTypeProperty Instance
		{
			get { return m_Instance; }
		}

		public static PropDefinition PropertyDefinition
		{
			get { return m_Instance.Definition; }
		}
	}
}
