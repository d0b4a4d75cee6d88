/*
 * Defines the audit settings object stored in a knowledge-base model. It registers the object's
 * property definitions, resolves the settings for a model through a static single-instance helper,
 * and blocks ordinary saves while a version migration or upgrade is pending. When the helper
 * resolves settings, it loads the stored object or creates a new one, then scans the model for an
 * older-layout settings entity that needs migrating. The static accessors read and write
 * individual properties on the helper's current Instance, while the model-taking variants resolve
 * through Get first.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Core;
using Jalnora.TALTALIN.Packages.Audit;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using LanviRa.Utils;
using Constants = LanviRa.Utils.Constants;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Services;
using Jalnora.Genexus.Common.Entities;

namespace Jalnora.TALTALINAudit.Entities
{
	[KBObjectDescriptor(LanviRa.Utils.Constants.AuditSettingsGuidString, "K2Baudit", "Settings", (ObjectTypeFlags)15)]
	[System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a0")]
	public partial class Settings : KBObject
	{
		/// <summary>
		/// Helper shared by every static member; the static accessors act on its Instance, so they
		/// follow whichever model it last resolved.
		/// </summary>
		private static thisSettings m_thisSettings;

		/// <summary>
		/// Set when the model still holds a settings object of the layout before 6.0;
		/// MigrateFromEntity is that object.
		/// </summary>
		public bool NeedsMigration;
		/// <summary>
		/// Stays null when NeedMigrateTo60 finds nothing to migrate.
		/// </summary>
		public Entity MigrateFromEntity;

		/// <summary>
		/// Every instance gets the same fixed name and description, which is the qualified name
		/// thisSettings.Get looks up.
		/// </summary>
		public Settings(KBModel model) : base(model)
		{
			Name = LanviRa.Utils.Constants.AuditSettingsObjectName;
			Description = LanviRa.Utils.Constants.AuditSettingsObjectDescription;
		}

		/// <summary>
		/// Creates the helper, and if the descriptor is registered, replaces its description and
		/// sets its module association.
		/// </summary>
		static Settings()
		{
			KBObjectDescriptor descriptor;

			m_thisSettings = new thisSettings();
			descriptor = (KBObjectDescriptor)KBObjectDescriptor.Get(LanviRa.Utils.Constants.AuditSettingsGUID);
			if (descriptor != null)
			{
				descriptor.Description = "TALTALIN Audit";
				descriptor.ModuleAssociation = (ModuleAssociation)2;
			}
		}

		
		public static Settings Instance
		{
			get { return m_thisSettings.Instance; }
		} 

		
		/// <summary>
		/// Reuses Instance only when the helper already holds this same model and that model's KB
		/// is still open; otherwise the helper resolves it again, which also rechecks migration.
		/// </summary>
		public static Settings Get(KBModel model)
		{
			if (m_thisSettings.Model == null || !m_thisSettings.Model.KB.IsOpen || m_thisSettings.Model != model)
				return m_thisSettings.Get(model);
			else
				return Instance;
		}

		/// <summary>
		/// Reads the version from Instance, not from this object. It is true only when audit is
		/// active and the stored version compares lower than the current version constant.
		/// </summary>
		public bool NeedsUpgrade
		{
			get { return Utils.IsAuditActive && K2BAuditVersionProperty.Instance.GetValue(Instance).CompareTo(Jalnora.TALTALIN.Packages.Audit.Constants.AuditVersionNo) < 0; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool NeedMigrateTo60(KBModel model, out Entity entity)
		{
			entity = null;
			if (model.IsReadOnly)
				return false;
			foreach(Entity sett in model.GetEntitiesByType(Constants.AuditSettingsGUID))
			{

				if (sett.Name != Constants.AuditSettingsObject.Name)
				{
				
					KBObject o = KBObject.Get(model,Constants.AuditSettingsGUID,new QualifiedName(sett.Name));
					PropDefinitionCollection propDef = o.PropDefinitionCollection;
					foreach (Migration.Property property in Migration.dbmsPropertiesRemovedInVersion60)
					{
						propDef.Add(new PropDefinition(property.Name, property.Type));
					}

					object val = null;
					bool? oldVal = null;
					foreach (Migration.Property property in Migration.dbmsPropertiesRemovedInVersion60)
					{
						val = o.GetPropertyValue(property.Name);
						if (o.IsPropertyDefault(property.Name))
							continue;
						oldVal = val as bool?;
						if (oldVal != true)
							continue;
						entity = sett;
						break;
					}

					// Removes the temporary definitions before the result is returned, whether a
					// match was found or not.
					foreach (Migration.Property property in Migration.dbmsPropertiesRemovedInVersion60)
					{
						propDef.Remove(property.Name);
					}
					if (entity != null)
						return true;
				}
			} 
			return false;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Migrate()
		{
			// Relies on MigrateFromEntity having been set by thisSettings.Get; the migration is
			// queued, not run here.
			new Migration.MigrateTo60().Enqueue(this, MigrateFromEntity);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ForcedSave()
		{
			base.Save();
		}

		/// <summary>
		/// Checks three cases in order. When the version property is the only dirty property, it
		/// saves directly, so the version stamp can be written even while a migration or upgrade is
		/// pending. Otherwise, a pending migration or upgrade only logs a warning and nothing is
		/// saved. Failing both, it stamps the current version on a dirty object and then saves.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Save()
		{
			if (base.DirtyProperties.Count == 1 
			&& base.DirtyProperties[0].Name == K2BAuditVersionProperty.Instance.Name)
				ForcedSave();
			else
				if (NeedsMigration || NeedsUpgrade)
					TALTALINOutput.Warning("Audit settings not saved. Version migration or upgrade is pending", null);
				else
				{
					if (Dirty)
						K2BAuditVersionProperty.Instance.SetValue(this, Jalnora.TALTALIN.Packages.Audit.Constants.AuditVersionNo);
					ForcedSave();
				}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DbmsType MainDBMS()
		{
			// Uses the first data store's DBMS; Enumerable.First throws when there are no data
			// stores.
			return (DbmsType)(LanviRa.Utils.Context.DataStores.First<GxDataStore>().Dbms);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			PropDefinition pd;

			// Runs the base definitions first, then hides the name, description and fully
			// qualified name from the editor, each only if it is defined.
			base.ExtendObjectPropertyDefinition(propDefinition);

			pd = (PropDefinition)propDefinition.GetPropDefinition("Name");
			if (pd != null)
			{
				pd.Resolvers.Add(ControlsResolversFactory.NoVisible);
			}

			pd = (PropDefinition)propDefinition.GetPropDefinition("Description");
			if (pd != null)
			{
				pd.Resolvers.Add(ControlsResolversFactory.NoVisible);
			}

			pd = (PropDefinition)propDefinition.GetPropDefinition("FullyQualifiedName");
			if (pd != null)
			{
				pd.Resolvers.Add(ControlsResolversFactory.NoVisible);
			}

			// Adds the audit-specific properties, including the version property that Save and
			// NeedsUpgrade rely on.
			propDefinition.Add(KnowledgeBaseRoleProperty.PropertyDefinition);

			propDefinition.Add(ActivityLogKbRoleProperty.PropertyDefinition);

			propDefinition.Add(AuditAnalyzerKbDirectoryProperty.PropertyDefinition);

			propDefinition.Add(AuditedKbDirectoryProperty.PropertyDefinition);

			propDefinition.Add(LiveRecordsTimezoneProperty.Instance.Definition);

			propDefinition.Add(InsertTriggerNameStructureProperty.PropertyDefinition);

			propDefinition.Add(UpdateTriggerNameStructureProperty.PropertyDefinition);

			propDefinition.Add(DeleteTriggerNameStructureProperty.PropertyDefinition);

			propDefinition.Add(CreateTriggerProcedureNameProperty.PropertyDefinition);

			propDefinition.Add(TableMetadataProcedureNameProperty.PropertyDefinition);

			propDefinition.Add(ExecuteAuditedDbInitializationScriptProperty.PropertyDefinition);

			propDefinition.Add(ExecuteCreateTriggersCodeProperty.PropertyDefinition);

			propDefinition.Add(ExecuteImpactAnalysisOnBuild.PropertyDefinition);

			propDefinition.Add(AuditNotReferencedAttributesProperty.PropertyDefinition);

			propDefinition.Add(AuditSetAttributesDescriptionsProperty.PropertyDefinition);

			propDefinition.Add(AuditLUWProperty.PropertyDefinition);

			propDefinition.Add(AuditUnchangedUpdatesProperty.PreferenceDefinition);

			propDefinition.Add(UnchangedAttributeLoggingProperty.PropertyDefinition);

			propDefinition.Add(GenerateAuditForSQL2000Property.PropertyDefinition);

			propDefinition.Add(GenerateAuditForOtherProperty.PropertyDefinition);

			propDefinition.Add(ActivityLogProperty.PropertyDefinition);

			propDefinition.Add(K2BAuditVersionProperty.PropertyDefinition);

			propDefinition.Add(SQLServeVersionProperty.Instance.Definition);
		}


		public static ActivityLogKnowledgebaseRole KnowledgebaseRole
		{
			get { return ActivityLogKbRoleProperty.Instance.GetValue(Instance); }
			set { ActivityLogKbRoleProperty.Instance.SetValue(Instance, value); }
		}

		public static ActivityLogValue ActivityLogValue
		{
			get { return ActivityLogProperty.Instance.GetValue(Instance); }
			set { ActivityLogProperty.Instance.SetValue(Instance, value); }
		}

		/// <summary>
		/// Unlike the static ActivityLogValue property, this resolves the settings for the given
		/// model through Get.
		/// </summary>
		public static ActivityLogValue GetActivityLogValue(KBModel model)
		{
			return ActivityLogProperty.Instance.GetValue(Settings.Get(model));
		}

		public static bool ActivityLogVisible
		{
			get 
			{
				return ActivityLogProperty.Instance.IsVisible(Instance); 
			}
		}

		public static bool GetActivityLogVisible(KBModel model)
		{
			return ActivityLogProperty.Instance.IsVisible(Settings.Get(model));
				
		}

		public static UnchangedAttributeLogging UnchangedAttributeLogging
		{
			get { return UnchangedAttributeLoggingProperty.Instance.GetValue(Instance); }
			set { UnchangedAttributeLoggingProperty.Instance.SetValue(Instance, value); }
		}

		/// <summary>
		/// Returns true only when auditDBMS is non-null and has a help page id. In that case it
		/// fills a message naming the DBMS and a help link whose query string is that id; for
		/// example, id 123 makes the link end in "?123". Otherwise both out values are empty
		/// strings.
		/// </summary>
		public static bool AdditionalDBMSConfigurationRequired(AuditDBMS auditDBMS, out string messageText, out string helpUri)
		{
			int? helpPageID = null;
			if (auditDBMS != null)
				helpPageID = auditDBMS.AdditionalHelpPageId;
			if (helpPageID != null)
			{
				messageText = string.Format("{0} may require additional configuration steps. You should follow the additional configuration steps described in the documentation.", auditDBMS.DbmsType);
				helpUri = string.Format("http://wiki.vendor.example/docs/servlet/hwikibypageid?{0}",helpPageID);
				return true;
			}
			else
			{
				messageText = "";
				helpUri = "";
				return false;
			}
			
		}

		
		/// <summary>
		/// An instance property, so it reads and writes this object rather than the shared
		/// Instance.
		/// </summary>
		public SQLServerVersions SQLServerVersion
		{
			get { return SQLServeVersionProperty.Instance.GetValue(this); }
			set { SQLServeVersionProperty.Instance.SetValue(this, value); }
		}

		private class thisSettings : SingleInstanceObject<Settings>
		{
			/// <summary>
			/// Looks up the stored object by type GUID and fixed qualified name, and creates a new
			/// unsaved one if none exists. NeedsMigration and MigrateFromEntity are recomputed on
			/// every call.
			/// </summary>
			public override Settings Get(KBModel model)
			{
				Settings settings = KBObject.Get(model, LanviRa.Utils.Constants.AuditSettingsGUID, LanviRa.Utils.Constants.AuditSettingsObject.QualifiedName) as Settings;
				if (settings == null)
					settings = new Settings(model);
				settings.NeedsMigration = settings.NeedMigrateTo60(model, out settings.MigrateFromEntity);
				return settings;
			}
		}

	}

}
