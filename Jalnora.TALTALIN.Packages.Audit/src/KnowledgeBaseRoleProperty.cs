/*
 * Defines the settings property that holds a knowledge base's audit role, stored on the shared
 * audit Settings object. The static accessors all go through one instance built in the static
 * constructor, and both setters save the settings right after writing. When the value changes,
 * AfterSetValue finds the model, queues install work with a flag for a new audit datastore, and on
 * completion warns and calls the AfterRoleSet callback. Resolver limits the roles on offer
 * according to the activity-log role and supplies None as the default.
 */
using System;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.TALTALINAudit.Entities;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public class KnowledgeBaseRoleProperty : AuditSettingsProperty<AuditKnowledgebaseRole>
	{
		/// <summary>
		/// Optional callback run from Install_WorkComplete with the model, the datastore-created
		/// flag and the new role; when it is null, completion only raises the warning.
		/// </summary>
		public AfterKbAuditRoleSet AfterRoleSet = null;

		private KnowledgeBaseRoleProperty() : base(LanviRa.Utils.Constants.PropertyNames.AuditKbRole)
		{
		}

		public class AfterSetValue : IAfterSetValueHandler
		{
			/// <summary>
			/// Static, so every handler instance shares one installer and its queue.
			/// </summary>
			private static Install m_install = null;
			public void OnAfterResetValueHandler(IPropertyBag properties, PropertyValueChangedArgs e)
			{
				AuditKnowledgebaseRole currentRole = (AuditKnowledgebaseRole)e.Value;
				AuditKnowledgebaseRole oldRole = (AuditKnowledgebaseRole)e.OldValue;
				var owner = properties as PropertyManager;
				// The property's owner is either the model itself or a KB object, in which case
				// that object's model is used.
				KBModel kbModel = owner.Owner as KBModel;
				if (kbModel == null)
				{
					kbModel = (owner.Owner as KBObject).Model;
				}

				bool auditDataStoreCreated = false;

				// The installer is made once; its completion handler is attached then, so it is in
				// place when any queued work finishes.
				if (m_install == null)
				{
					m_install = new Install();
					m_install.WorkComplete += new LanviRa.Utils.Threading.ThreadEventHandler(Install_WorkComplete);
				}
				// A role whose underlying value is zero or less leaves the flag false, so no
				// datastore warning is raised for it. Otherwise the flag tells whether the install
				// is about to create the audit datastore.
				if ((int)currentRole > 0)
				{
					auditDataStoreCreated = Context.AuditDatastore == null;
				}
				// The argument order (model, datastore flag, role, old role) must match the indexes
				// read back in Install.Task and Install_WorkComplete.
				m_install.Enqueue(kbModel, auditDataStoreCreated, currentRole, oldRole);
			}

			/// <summary>
			/// Reads the parameters by position, as they were passed to Enqueue; the old role at
			/// index 3 is not used here.
			/// </summary>
			internal void Install_WorkComplete(LanviRa.Utils.Threading sender, params object[] parameters)
			{
				KBModel model = (KBModel)parameters[0];
				bool auditDataStoreCreated = (bool)parameters[1];
				AuditKnowledgebaseRole role = (AuditKnowledgebaseRole)parameters[2];

				if (auditDataStoreCreated)
				{
					TALTALINOutput.Warning("'TALTALINAudit' datastore was created. Please edit its connection properties to assure connectivity.", null);
				}
				// The callback is read when the work completes, not when the change is queued, so
				// a callback set in between is still called.
				AfterKbAuditRoleSet afterRoleSet = KnowledgeBaseRoleProperty.Instance.AfterRoleSet;
				if (afterRoleSet != null)
				{
					afterRoleSet(model, auditDataStoreCreated, role);
				}
			}
		}

		private class Resolver : IValuesResolver, IResolver, IDefaultResolver
		{
			private static string[] dependencies = new string[] { "TALTALINActivityLogKbRole" };
			public bool GetNonExclusiveValuesSupported()
			{
				// Returning false marks the property as taking a single role at a time.
				return false;
			}

			public string GetNameFromValue(object value)
			{
				return (value == null) ? null : value.ToString();
			}

			public object GetValueFromName(string name)
			{
				if (name == null) return null;
				AuditKnowledgebaseRole role;
				// The result of TryParse is ignored, so a name that does not parse yields the
				// enum's zero value.
				Enum.TryParse(name, out role);
				return role;
			}

			public System.Collections.Generic.IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// The activity-log role is read once per enumeration. For example, if it is
				// Analyzer, the values offered are None, Analyzer and any role not named in the
				// switch, while Audited and AllRoles are left out.
				ActivityLogKnowledgebaseRole activityLogRole = ActivityLogKbRoleProperty.GetValue();
				foreach (AuditKnowledgebaseRole role in Enum.GetValues(typeof(AuditKnowledgebaseRole)))
				{
					switch (role)
					{
						case AuditKnowledgebaseRole.None:
							yield return new ValuesItem(role, role.ToString());
							break;
						case AuditKnowledgebaseRole.Audited:
							// Audited is offered only when the activity-log role is Logged or
							// None; the two cases below follow the same pattern with their
							// matching activity-log role.
							if (activityLogRole == ActivityLogKnowledgebaseRole.Logged || activityLogRole == ActivityLogKnowledgebaseRole.None) yield return new ValuesItem(role, role.ToString());
							break;
						case AuditKnowledgebaseRole.Analyzer:
							if (activityLogRole == ActivityLogKnowledgebaseRole.Analyzer || activityLogRole == ActivityLogKnowledgebaseRole.None) yield return new ValuesItem(role, role.ToString());
							break;
						case AuditKnowledgebaseRole.AllRoles:
							if (activityLogRole == ActivityLogKnowledgebaseRole.AllRoles || activityLogRole == ActivityLogKnowledgebaseRole.None) yield return new ValuesItem(role, role.ToString());
							break;
						// Any role not named above is always offered.
						default:
							yield return new ValuesItem(role, role.ToString());
							break;
					}
				}

			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The default is always None, and true reports that a default exists.
				value = AuditKnowledgebaseRole.None;
				return true;
			}

			public string[] GetDependencies()
			{
				// Names the activity-log role property that GetValues reads.
				return Resolver.dependencies;
			}
		}

		public static Jalnora.Common.Properties.PropDefinition PropertyDefinition
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return (m_Instance.Definition as Jalnora.Common.Properties.PropDefinition); }
		}

		private static KnowledgeBaseRoleProperty m_Instance;
		public static KnowledgeBaseRoleProperty Instance
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return m_Instance; }
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static KnowledgeBaseRoleProperty()
		{
			KnowledgeBaseRoleProperty.IsVisibleWhenAuditedRole = (Jalnora.Common.Properties.IVisibleResolver) new KnowledgeBaseRoleProperty.IsVisibleWhenAuditedRoleResolver();
			KnowledgeBaseRoleProperty.m_Instance = new KnowledgeBaseRoleProperty();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static AuditKnowledgebaseRole GetValue()
		{
			// Reads the role from the shared audit Settings object.
			return KnowledgeBaseRoleProperty.Instance.GetValue((Jalnora.Common.Properties.IPropertyBag) Jalnora.TALTALINAudit.Entities.Settings.Instance);
		}

		public static readonly Jalnora.Common.Properties.IVisibleResolver IsVisibleWhenAuditedRole;

		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void SetValue(AuditKnowledgebaseRole value)
		{
			// The role is written first and the settings are saved right away, so the change is
			// persisted when this returns.
			KnowledgeBaseRoleProperty.Instance.SetValue((Jalnora.Common.Properties.IPropertyBag) Jalnora.TALTALINAudit.Entities.Settings.Instance, value);
			Jalnora.TALTALINAudit.Entities.Settings.Instance.ForcedSave();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void SetValueSilent(AuditKnowledgebaseRole value)
		{
			// Same as SetValue except that it calls the base SetValueSilent with the settings cast
			// to PropertiesObject before saving.
			KnowledgeBaseRoleProperty.Instance.SetValueSilent((Jalnora.Common.Properties.PropertiesObject) Jalnora.TALTALINAudit.Entities.Settings.Instance, value);
			Jalnora.TALTALINAudit.Entities.Settings.Instance.ForcedSave();
		}

		/// <summary>
		/// Shows a property only when Utils.IsAudited returns true for the bag; it names the audit
		/// role property as its dependency.
		/// </summary>
		public class IsVisibleWhenAuditedRoleResolver : Jalnora.Common.Properties.IVisibleResolver, Jalnora.Common.Properties.IResolver
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				return IsVisibleWhenAuditedRoleResolver.depends;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public virtual bool IsVisible(Jalnora.Common.Properties.IPropertyBag properties)
			{
				return Utils.IsAudited(properties);
			}

			private static string[] depends = new string[1]
			{
				"TALTALINAuditKbRole"
			};
		}
	}
}
