using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// Whether the deletes of an audited transaction are audited; on by default when the transaction is.
	/// </summary>
	public class AuditDeleteProperty : Property<bool>
	{
		private static readonly AuditDeleteProperty m_Instance = new AuditDeleteProperty();

		private AuditDeleteProperty() : base(Constants.HAS_AUDIT_DELETE)
		{
		}

		public static AuditDeleteProperty Instance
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
