/*
 * Holds the audit settings for a knowledge-base model as one KBObject, cached per model through
 * the nested thisSettings holder. Get reloads the object whenever the cached copy belongs to
 * another model or to a closed KB, and each load decides whether older entities still need
 * migrating. Save refuses to persist while a migration or upgrade is pending, except when only the
 * version stamp changed. That exception lets the version stamp itself be written. The static
 * accessors read and write individual properties on the cached Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Services;
using Jalnora.Udm.Framework;

using LanviRa.Utils;
using Jalnora.TALTALIN.Packages.Audit;
using Constants = LanviRa.Utils.Constants;

namespace Jalnora.TALTALINAudit.Entities
{
    [Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor("", "K2Baudit", "Settings", (Jalnora.Architecture.Common.ObjectTypeFlags)15)]
    [System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a0")]
    public partial class Settings : KBObject
    {
        static Settings()
        {
            // The holder must exist before Instance or Get is used, so it is created first in the
            // type initializer.
            m_thisSettings = new thisSettings();
            Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor descriptor = Jalnora.Architecture.Common.Descriptors.KBObjectDescriptor.Get(Constants.AuditSettingsGUID);
            // The descriptor lookup can return null; when it does, the description and module
            // association are simply left unchanged.
            if (descriptor != null)
            {
                descriptor.Description = "TALTALIN Audit";
                descriptor.ModuleAssociation = Jalnora.Architecture.Common.ModuleAssociation.TALTALINAuditAssociation;
            }
        }

        public static Settings Instance
        {
            get
            {
                // Global static object
                return m_thisSettings.Instance;
            }
        }

        /// <summary>
        /// Returns a freshly read object when nothing is cached, the cached model's KB is closed,
        /// or a different model is asked for. Otherwise the cached Instance is reused.
        /// </summary>
        public static Settings Get(KBModel model)
        {
            // the cached object is not valid for this model, read it again
            if (m_thisSettings.Model == null || !m_thisSettings.Model.KB.IsOpen || m_thisSettings.Model != model)
                return m_thisSettings.Get(model);

            return (Settings)Instance;
        }

        public bool NeedsUpgrade
        {
            get
            {
                // The version is compared as a string, so a stored "6.0" sorts before "7.0" and
                // yields true. The result is false whenever audit is not active.
                return Utils.IsAuditActive && TALTALINAuditVersionProperty.Instance.GetValue(Instance).CompareTo("7.0") < 0;
            }
        }

        /// <summary>
        /// Scans settings entities other than the canonical one, and stops at the first with a DBMS
        /// property that was removed in 6.0 and is still set to true. That entity is returned
        /// through the out parameter, and true is returned with it.
        /// </summary>
        bool NeedMigrateTo60(KBModel model, out Entity entity)
        {
            // Cleared first so a false result always leaves the out value null.
            entity = null;

            // read only models cannot be migrated :-)
            if (model.IsReadOnly)
                return false;

            foreach (Entity item in model.GetEntitiesByType(Constants.AuditSettingsGUID))
            {
                if (item.Name == Constants.AuditSettingsObject.Name)
                    continue;

                KBObject settings = KBObject.Get(model, Constants.AuditSettingsGUID, new QualifiedName(item.Name));
                // The removed properties are no longer declared. Their definitions are added here
                // so their stored values can be read, and are taken out again below so the
                // object's definition ends unchanged.
                PropDefinitionCollection propsDefinition = settings.PropDefinitionCollection;

                // Adds properties to be migrated.
                foreach (var propertyToMigrate in Migration.dbmsPropertiesRemovedInVersion60)
                    propsDefinition.Add(new PropDefinition(propertyToMigrate.Name, propertyToMigrate.Type));

                foreach (var propertyToMigrate in Migration.dbmsPropertiesRemovedInVersion60)
                {
                    Object dbmsProperty = settings.GetPropertyValue(propertyToMigrate.Name);
                    // A property still at its default has no stored value worth migrating.
                    if (settings.IsPropertyDefault(propertyToMigrate.Name))
                        continue;

                    // Only a stored bool true counts. A null or non-bool value leaves entity
                    // unset.
                    bool? notdefault = dbmsProperty as bool?;
                    if (notdefault == true)
                    {
                        entity = item;
                        // This exits only the inner loop, so the temporary definitions are still
                        // removed before returning true.
                        break;
                    }
                }

                foreach (var propertyToMigrate in Migration.dbmsPropertiesRemovedInVersion60)
                    propsDefinition.Remove(propertyToMigrate.Name);

                if (entity != null)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Migrates settings from older versions.
        /// </summary>
        public void Migrate()
        {
            // Relies on MigrateFromEntity, which thisSettings.Get sets from NeedMigrateTo60 when
            // the object is loaded.
            new Migration.MigrateTo60().Enqueue(new object[] { this, MigrateFromEntity });
        }

        /// <summary>
        /// Saves through the base class and skips the pending-migration check and version stamping
        /// done in Save.
        /// </summary>
        public void ForcedSave()
        {
            base.Save();
        }
        /// <summary>
        /// Saves the KBOject
        /// </summary>
        public override void Save()
        {
            // When the version property is the only change, saving goes straight through even if
            // migration or upgrade is pending. That is how the new version stamp itself gets
            // stored.
            if (DirtyProperties.Count == 1 && DirtyProperties[0].Name == TALTALINAuditVersionProperty.Instance.Name)
            {
                ForcedSave();
                return;
            }

            if (NeedsMigration || NeedsUpgrade)
            {
                TALTALINOutput.Warning("Audit settings not saved. Version migration or upgrade is pending", null); // Not Localizable
                return;
            }

            if (Dirty)
                TALTALINAuditVersionProperty.Instance.SetValue(this, "7.0");

            ForcedSave();
        }

        public static DbmsType MainDBMS()
        {
            // Uses the first data store's DBMS. First throws InvalidOperationException when no
            // data stores exist.
            return (DbmsType)((LanviRa.Utils.Context.DataStores.First()).Dbms);
        }

        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            base.ExtendObjectPropertyDefinition(propDefinition);

            // Name, Description and FullyQualifiedName are hidden through the NoVisible resolver.
            // Each lookup can return null, and a missing definition is then skipped.
            PropDefinition propCatDefinition = propDefinition.GetPropDefinition("Name");

            if (propCatDefinition != null)
            {
                propCatDefinition.Resolvers.Add(ControlsResolversFactory.NoVisible);
            }

            PropDefinition propDesDefinition = propDefinition.GetPropDefinition("Description");

            if (propDesDefinition != null)
            {
                propDesDefinition.Resolvers.Add(ControlsResolversFactory.NoVisible);
            }

            propCatDefinition = propDefinition.GetPropDefinition("FullyQualifiedName");

            if (propCatDefinition != null)
            {
                propCatDefinition.Resolvers.Add(ControlsResolversFactory.NoVisible);
            }

            // Registers every audit setting on this object type so the property accessors below
            // can read and write them.
            propDefinition.Add(KnowledgeBaseRoleProperty.PropertyDefinition);
            propDefinition.Add(ActivityLogKbRoleProperty.PropertyDefinition);
            propDefinition.Add(AuditAnalyzerKbDirectoryProperty.PropertyDefinition);
            propDefinition.Add(AuditedKbDirectoryProperty.PropertyDefinition);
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
            propDefinition.Add(TALTALINAuditVersionProperty.PropertyDefinition);
        }

        #region Settings propreties
        /// <summary>
        /// KnowledgebaseRole property
        /// </summary>
        public static ActivityLogKnowledgebaseRole KnowledgebaseRole
        {
            get
            {
                // These static accessors always work on the cached Instance, whichever model was
                // last loaded, not on a model passed by the caller.
                return ActivityLogKbRoleProperty.Instance.GetValue((Settings)Instance);
            }
            set
            {
                ActivityLogKbRoleProperty.Instance.SetValue((Settings)Instance, value);
            }
        }

        /// <summary>
        /// ActivityLogValue property
        /// </summary>
        public static ActivityLogValue ActivityLogValue
        {
            get
            {
                return ActivityLogProperty.Instance.GetValue((Settings)Instance);
            }
            set
            {
                ActivityLogProperty.Instance.SetValue((Settings)Instance, value);
            }
        }

        public static ActivityLogValue GetActivityLogValue(KBModel model)
        {
            // Goes through Get(model), so the settings are reloaded first if the cache holds a
            // different or closed model.
            return ActivityLogProperty.Instance.GetValue(Get(model));
        }

        /// <summary>
        /// ActivityLogVisible property
        /// </summary>
        public static bool ActivityLogVisible
        {
            get
            {
                // Reports whether the activity-log property is visible on the cached settings,
                // rather than its value.
                return ActivityLogProperty.Instance.IsVisible((Settings)Instance);
            }
        }

        public static bool GetActivityLogVisible(KBModel model)
        {
            // Asks the same visibility question through Get(model), so a different or closed model
            // is reloaded first.
            return ActivityLogProperty.Instance.IsVisible(Get(model));
        }

        /// <summary>
        /// UnchangedAttributeLogging property
        /// </summary>
        public static UnchangedAttributeLogging UnchangedAttributeLogging
        {
            get
            {
                return UnchangedAttributeLoggingProperty.Instance.GetValue((Settings)Instance);
            }
            set
            {
                UnchangedAttributeLoggingProperty.Instance.SetValue((Settings)Instance, value);
            }
        }
        #endregion

        /// <summary>
        /// Returns true if USER INPUT is required to finish the DBMS configuration
        /// </summary>
        /// <param name="messageText">Message to be displayed to user if returning true</param>
        /// <param name="helpUri">Helpuri</param>
        /// <returns></returns>
        public static bool AdditionalDBMSConfigurationRequired(out string messageText, out string helpUri)
        {
            DbmsType dbms = MainDBMS();
            AuditDBMS auditDbms = Jalnora.TALTALIN.Packages.Audit.Context.AuditDBMS;
            // When no audit DBMS is set, the help page id is null and the method returns false.
            int? helpPageId = auditDbms != null ? auditDbms.AdditionalHelpPageId : (int?)null;
            if (helpPageId.HasValue)
            {
                messageText = string.Format("{0} may require additional configuration steps. You should follow the additional configuration steps described in the documentation.", dbms);
                // The page id goes after the '?'. For example, an id of 42 ends the URI with
                // "?42", and the message names the main DBMS.
                helpUri = string.Format("http://wiki.docs.example/tools/servlet/hwikibypageid?{0}", helpPageId);
                return true;
            }

            // Both out values are set to empty strings on the false path, so callers never receive
            // null.
            messageText = "";
            helpUri = "";
            return false;
        }

        /// <summary>
        /// Supplies the loading logic used by the single-instance cache behind Instance and Get.
        /// </summary>
        private class thisSettings: SingleInstanceObject<Settings>
        {
            public override Settings Get(KBModel model)
            {
                // The settings are looked up by the audit settings type and the canonical
                // qualified name. When they are not found, a new unsaved Settings object is
                // created for the model.
                var settings = KBObject.Get(model, Constants.AuditSettingsGUID, Constants.AuditSettingsObject.QualifiedName) as Settings;

                if (settings == null)
                {
                    settings = new Settings(model);
                }

                // Each load recomputes whether migration is needed, and writes the source entity
                // directly into MigrateFromEntity for Migrate to use.
                settings.NeedsMigration = settings.NeedMigrateTo60(model, out settings.MigrateFromEntity);

                return settings;
            }
        }
    }
}
