using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// Whether the inserts of an audited transaction are audited; on by default when the transaction is.
	/// </summary>
	public class AuditInsertProperty : Property<bool>
	{
		private static readonly AuditInsertProperty m_Instance = new AuditInsertProperty();

		private AuditInsertProperty() : base(Constants.HAS_AUDIT_INSERT)
		{
		}

		public static AuditInsertProperty Instance
		{
			get { return m_Instance; }
		}

		public static PropDefinition PropertyDefinition
		{
			get { return m_Instance.Definition; }
		}

		private class PropertyResolvers : Resolvers.AuditOperationPropertyResolver
		{
		}
	}
}
