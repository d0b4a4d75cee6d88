using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// Whether the updates of an audited transaction are audited; on by default when the transaction is.
	/// </summary>
	public class AuditUpdateProperty : Property<bool>
	{
		private static readonly AuditUpdateProperty m_Instance = new AuditUpdateProperty();

		private AuditUpdateProperty() : base(Constants.HAS_AUDIT_UPDATE)
		{
		}

		public static AuditUpdateProperty Instance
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
