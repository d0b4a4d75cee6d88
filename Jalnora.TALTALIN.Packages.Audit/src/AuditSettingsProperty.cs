/*
 * Defines boolean audit settings as singleton properties whose values are read from and written to
 * the shared audit Settings instance. The generic base sends the parameterless GetValue and
 * SetValue calls to that instance. Each derived class keeps one static instance and exposes its
 * definition. Two of them nest a visibility resolver that lists the properties it depends on and
 * decides visibility from role and attribute-description settings.
 */
using Jalnora.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	/// <summary>
	/// A property of the audit settings object; GetValue() reads it from the current model's
	/// settings.
	/// </summary>
	public class AuditSettingsProperty<T> : Property<T>
	{
		protected AuditSettingsProperty()
		{
		}

		protected AuditSettingsProperty(string name) : base(name)
		{
		}

		public T GetValue()
		{
			// Reads from whatever object Settings.Instance holds at call time, so callers see the
			// current model's settings.
			return GetValue(Jalnora.TALTALINAudit.Entities.Settings.Instance);
		}

		public void SetValue(T value)
		{
			SetValue(Jalnora.TALTALINAudit.Entities.Settings.Instance, value);
		}
	}

	public class ExecuteImpactAnalysisOnBuild : AuditSettingsProperty<bool>
	{
		private static readonly ExecuteImpactAnalysisOnBuild m_instance = new ExecuteImpactAnalysisOnBuild();
		public static ExecuteImpactAnalysisOnBuild Instance => m_instance;
		/// <summary>
		/// Goes through Instance, which the static field initializer sets before first access.
		/// </summary>
		public static PropDefinition PropertyDefinition => Instance.Definition;
	}
	public class ExecuteAuditedDbInitializationScriptProperty : AuditSettingsProperty<bool>
	{
		private static ExecuteAuditedDbInitializationScriptProperty m_instance;
		public static ExecuteAuditedDbInitializationScriptProperty Instance => m_instance;
		public static PropDefinition PropertyDefinition => m_instance.Definition;


		static ExecuteAuditedDbInitializationScriptProperty()
		{
			m_instance = new ExecuteAuditedDbInitializationScriptProperty();
		}

		private class PropertyResolvers : IVisibleResolver
		{
			/// <summary>
			/// Names returned by GetDependencies; they match the three properties IsVisible reads
			/// below.
			/// </summary>
			private static string[] depends = new string[]
			{
					KnowledgeBaseRoleProperty.Instance.Name,
					AuditSetAttributesDescriptionsProperty.Instance.Name,
					ActivityLogKbRoleProperty.Instance.Name,
			};
			public string[] GetDependencies() => depends;

			public bool IsVisible(IPropertyBag properties)
			{
				// Read without the properties bag, unlike the two checks that follow, so pending
				// edits in the bag do not affect this role value.
				ActivityLogKnowledgebaseRole activityLogKbRole = ActivityLogKbRoleProperty.GetValue();
				// Visible if the audited-role check passes and attribute descriptions are enabled,
				// or if the activity log role is Analyzer or AllRoles; for example, Analyzer alone
				// is enough.
				if (KnowledgeBaseRoleProperty.IsVisibleWhenAuditedRole.IsVisible(properties) &&
						AuditSetAttributesDescriptionsProperty.Instance.GetValue(properties))
					return true;
				else if (activityLogKbRole == ActivityLogKnowledgebaseRole.Analyzer)
					return true;
				else
					return activityLogKbRole == ActivityLogKnowledgebaseRole.AllRoles;
			}
		}
	}
	public class ExecuteCreateTriggersCodeProperty : AuditSettingsProperty<bool>
	{
		private static ExecuteCreateTriggersCodeProperty m_GenerateOnReorganizeOnly;
		public static ExecuteCreateTriggersCodeProperty Instance => m_GenerateOnReorganizeOnly;
		public static PropDefinition PropertyDefinition => m_GenerateOnReorganizeOnly.Definition;

		static ExecuteCreateTriggersCodeProperty()
		{
			m_GenerateOnReorganizeOnly = new ExecuteCreateTriggersCodeProperty();
		}

		private class PropertyResolvers : IVisibleResolver
		{
			private static string[] depends = new string[]
			{
					KnowledgeBaseRoleProperty.Instance.Name,
					AuditSetAttributesDescriptionsProperty.Instance.Name
			};
			public string[] GetDependencies() => depends;

			public bool IsVisible(IPropertyBag properties)
			{
				// Unlike the resolver above, the activity log role plays no part here.
				return KnowledgeBaseRoleProperty.IsVisibleWhenAuditedRole.IsVisible(properties) &&
						AuditSetAttributesDescriptionsProperty.Instance.GetValue(properties);
			}
		}
	}
}
