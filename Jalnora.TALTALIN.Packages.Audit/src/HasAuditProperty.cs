using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// Whether a transaction is audited; off by default.
	/// </summary>
	public class HasAuditProperty : Property<bool>
	{
		private static readonly HasAuditProperty m_Instance = new HasAuditProperty();

		public static HasAuditProperty Instance
		{
			get { return m_Instance; }
		}

		public static PropDefinition PropertyDefinition
		{
			get { return m_Instance.Definition; }
		}
	}
}
