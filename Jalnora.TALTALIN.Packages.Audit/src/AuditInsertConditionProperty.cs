using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// The condition a insert must meet to be audited; shown while inserts are audited.
	/// </summary>
	public class AuditInsertConditionProperty : Property<string>
	{
		private static readonly AuditInsertConditionProperty m_Instance = new AuditInsertConditionProperty();

		private AuditInsertConditionProperty() : base(Constants.INSERT_CONDITION)
		{
		}

		public static AuditInsertConditionProperty Instance
		{
			get { return m_Instance; }
		}

		public static PropDefinition PropertyDefinition
		{
			get { return m_Instance.Definition; }
		}

		public class InsertConditionVisibleResolver : Resolvers.AuditConditionVisibleResolver
		{
			protected override string EnablePropertyName()
			{
				return AuditInsertProperty.Instance.Name;
			}
		}
	}
}
