/*
 * Keeps the activity-log knowledge-base role as a property stored on Settings.Instance, read and
 * written through one shared instance by static helpers that save the settings after every write.
 * A nested resolver offers only roles that fit the current audit knowledge-base role, defaults to
 * None and shows the property only when the default datastore's DBMS supports activity logs. After
 * a value is set, the new and old roles are queued on a shared installer; when that work
 * completes, a warning is written if an audit datastore was created, then AfterActivityLogRoleSet
 * is invoked if assigned.
 */
using System;
using System.Collections.Generic;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;
using Jalnora.K2BAudit.Entities;
using Settings = Jalnora.TALTALINAudit.Entities.Settings;
using static LanviRa.Utils.KnowledgeBase;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public class ActivityLogKbRoleProperty : AuditSettingsProperty<ActivityLogKnowledgebaseRole>
	{
		private ActivityLogKbRoleProperty() : base(LanviRa.Utils.Constants.PropertyNames.ActivityLogKbRole)
		{
		}

		#region Property configuration
		/// <summary>
		/// Built during type initialization; the private constructor blocks outside construction,
		/// so the static members all go through this instance.
		/// </summary>
		private static readonly ActivityLogKbRoleProperty m_Instance = new ActivityLogKbRoleProperty();
		public static ActivityLogKbRoleProperty Instance { get { return ActivityLogKbRoleProperty.m_Instance; } }

		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

		public static ActivityLogKnowledgebaseRole GetValue()
		{
			return Instance.GetValue(Settings.Instance);
		}

		public static void SetValue(ActivityLogKnowledgebaseRole value)
		{
			Instance.SetValue(Settings.Instance, value);
			// Saving right after the write persists the change; SetValueSilent saves the same way.
			Settings.Instance.Save();
		}

		public static void SetValueSilent(ActivityLogKnowledgebaseRole value)
		{
			Instance.SetValueSilent(Settings.Instance, value);
			Settings.Instance.Save();
		}
		#endregion
		private class Resolver : IValuesResolver, IResolver, IDefaultResolver, IVisibleResolver
		{
			private static string[] dependencies = new string[] { "TALTALINAuditKbRole" };

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			public string GetNameFromValue(object value)
			{
				if (value != null)
					return value.ToString();

				return null;
			}

			public object GetValueFromName(string name)
			{
				if (name == null)
					return null;
				
				ActivityLogKnowledgebaseRole value;
				// The TryParse result is ignored, so an unmatched name yields the enum's zero
				// value rather than null; the match is case-sensitive.
				Enum.TryParse(name, out value);
				return value;
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				ActivityLogKnowledgebaseRole activityLogKnowledgebaseRole;
				AuditKnowledgebaseRole auditRole = KnowledgeBaseRoleProperty.GetValue();
				foreach (object value in Enum.GetValues(typeof(ActivityLogKnowledgebaseRole)))
				{
					activityLogKnowledgebaseRole = (ActivityLogKnowledgebaseRole)value;
					// Roles other than Logged, Analyzer and AllRoles are always listed; each of
					// those three is listed only when the audit role is its counterpart or None.
					// Example: audit role Analyzer keeps Analyzer and drops Logged and AllRoles.
					if ((activityLogKnowledgebaseRole != ActivityLogKnowledgebaseRole.Logged && activityLogKnowledgebaseRole != ActivityLogKnowledgebaseRole.Analyzer && activityLogKnowledgebaseRole != ActivityLogKnowledgebaseRole.AllRoles)
						|| (activityLogKnowledgebaseRole == ActivityLogKnowledgebaseRole.Logged && (auditRole == AuditKnowledgebaseRole.Audited || auditRole == AuditKnowledgebaseRole.None))
						|| (activityLogKnowledgebaseRole == ActivityLogKnowledgebaseRole.Analyzer && (auditRole == AuditKnowledgebaseRole.Analyzer || auditRole == AuditKnowledgebaseRole.None))
						|| (activityLogKnowledgebaseRole == ActivityLogKnowledgebaseRole.AllRoles && (auditRole == AuditKnowledgebaseRole.AllRoles || auditRole == AuditKnowledgebaseRole.None)))
						yield return new ValuesItem(activityLogKnowledgebaseRole, activityLogKnowledgebaseRole.ToString());
				}
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = ActivityLogKnowledgebaseRole.None;

				// Returning true reports that a default is supplied.
				return true;
			}

			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				AuditDBMS dbms = Context.GetSupportedPlatform(LanviRa.Utils.KnowledgeBase.GetDefaultDataStore(KBObjectUtils.GetModel(properties)).Dbms);

				// With no supported platform for the DBMS, the property stays hidden.
				if (dbms == null)
					return false;
				else
					return dbms.SupportsActivityLog;
			}
		}

		public class AfterSetValue : IAfterSetValueHandler
		{
			private static InstallActivityLog m_install;
			public void OnAfterResetValueHandler(IPropertyBag properties, PropertyValueChangedArgs e)
			{
				// As the audit role does: the role's install is queued with (model, datastore flag, role, old role).
				if (m_install == null)
				{
					m_install = new InstallActivityLog { FeedbackDialogText = "K2B Activity Log installation" };
					m_install.WorkComplete += new LanviRa.Utils.Threading.ThreadEventHandler(Install_WorkComplete);
				}
				// The second argument is true only for a role whose underlying value is above zero
				// while no audit datastore exists yet; Install_WorkComplete reads it back as
				// "datastore created".
				ActivityLogKnowledgebaseRole role = (ActivityLogKnowledgebaseRole)e.Value;
				m_install.Enqueue(KBObjectUtils.GetModel(properties), (int)role > 0 && Context.AuditDatastore == null, role, (ActivityLogKnowledgebaseRole)e.OldValue);
			}

			private void Install_WorkComplete(LanviRa.Utils.Threading sender, object[] parameters)
			{
				// Indexes follow the Enqueue argument order: model, flag, role; the old role at
				// index 3 is not read here.
				KBModel model = (KBModel)parameters[0];
				bool auditDataStoreCreated = (bool)parameters[1];
				ActivityLogKnowledgebaseRole role = (ActivityLogKnowledgebaseRole)parameters[2];

				if (auditDataStoreCreated)
					TALTALINOutput.Warning("'K2BAudit' datastore was created. Please edit its connection properties to assure connectivity.");

				// The delegate is copied to a local so the null check and the call use the same
				// value.
				AfterKbActivityLogRoleSet afterActivityLogRoleSet = ActivityLogKbRoleProperty.Instance.AfterActivityLogRoleSet;

				if (afterActivityLogRoleSet != null)
					afterActivityLogRoleSet(model, auditDataStoreCreated, role);
			}
		}

		/// <summary>
		/// Public and null until assigned; called with the model, the datastore flag and the new
		/// role.
		/// </summary>
		public AfterKbActivityLogRoleSet AfterActivityLogRoleSet;
	}
}
