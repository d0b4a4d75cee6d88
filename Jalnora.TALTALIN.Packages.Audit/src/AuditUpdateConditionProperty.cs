using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// The condition a update must meet to be audited; shown while updates are audited.
	/// </summary>
	public class AuditUpdateConditionProperty : Property<string>
	{
		private static readonly AuditUpdateConditionProperty m_Instance = new AuditUpdateConditionProperty();

		private AuditUpdateConditionProperty() : base(Constants.UPDATE_CONDITION)
		{
		}

		public static AuditUpdateConditionProperty Instance
		{
			get { return m_Instance; }
		}

		public static PropDefinition PropertyDefinition
		{
			get { return m_Instance.Definition; }
		}

		public class UpdateConditionVisibleResolver : Resolvers.AuditConditionVisibleResolver
		{
			protected override string EnablePropertyName()
			{
				return AuditUpdateProperty.Instance.Name;
			}
		}
	}
}
