/*
 * Declares three fixed lists of knowledge-base objects that the audit package depends on, and
 * checks whether each list is fully present in a model through KBObjectUtils.ObjectExists. Also
 * resolves the folder for generated audit scripts under the web target path, creating it and an
 * optional per-module subfolder when they are missing. Finally, it validates the audit data
 * store's DBMS, after first copying the default data store's DBMS onto it.
 */
using System;
using System.IO;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.TALTALIN.Packages.Audit
{
    public static class BasicObjects
    {
        /// <summary>
        /// Mixes shared CommonObjects definitions with named objects. Entries built with only a
        /// name pass no explicit ObjClass, while the last five are declared as transactions.
        /// </summary>
        public static ObjectDefinition[] AuditBasicObjectsRoot =
        {
            CommonObjects.MetadataReorganizationWebPanel,
            CommonObjects.CreateAuditTriggersMain,
            CommonObjects.CreateAllTriggersMainProcedure,
            CommonObjects.DropAllTriggersMainProcedure,
            CommonObjects.SaveAuditedEntityProcedure,
            CommonObjects.SaveAuditedTableProcedure,
            CommonObjects.SaveEntityTableRelationshipProcedure,
            CommonObjects.SaveTableAttributeRelationshipProcedure,
            CommonObjects.GetScriptsDirectory,
            new ObjectDefinition("K2BAudit.CreateAuditMetadataMain"),
            new ObjectDefinition("K2BAudit.WorkWithAuditTriggersMain"),
            new ObjectDefinition("K2BAudit.SynchAuditTriggersMain"),
            new ObjectDefinition("K2BAuditAnalyzer.ATable", Jalnora.Genexus.Common.ObjClass.Transaction),
            new ObjectDefinition("K2BAuditAnalyzer.AEntity", Jalnora.Genexus.Common.ObjClass.Transaction),
            new ObjectDefinition("K2BAuditAnalyzer.AEntTable", Jalnora.Genexus.Common.ObjClass.Transaction),
            new ObjectDefinition("K2BAuditAnalyzer.AAttribute", Jalnora.Genexus.Common.ObjClass.Transaction),
            new ObjectDefinition("K2BAuditAnalyzer.ATAttribute", Jalnora.Genexus.Common.ObjClass.Transaction)
        };

        /// <summary>
        /// Checked as a unit by CheckAnalyzerKbObjects. The three UI entries are web panels, and
        /// the other three pass no class argument.
        /// </summary>
        public static ObjectDefinition[] AuditAnalyzerMainObjects =
        {
            new ObjectDefinition("K2BAuditAnalyzer.UI.Home", Jalnora.Genexus.Common.ObjClass.WebPanel),
            new ObjectDefinition("K2BAuditAnalyzer.UI.ConvertAuditLog", Jalnora.Genexus.Common.ObjClass.WebPanel),
            new ObjectDefinition("K2BAuditAnalyzer.UI.PurgeEarlierThanGivenDate", Jalnora.Genexus.Common.ObjClass.WebPanel),
            new ObjectDefinition("K2BAuditAnalyzer.ConvertAuditLogBatch"),
            new ObjectDefinition("K2BAuditAnalyzer.PurgeEarlierThanGivenDate"),
            new ObjectDefinition("K2BAuditAnalyzer.PurgeLastYearAuditQuery")
        };

        /// <summary>
        /// Unlike the other two lists, these data view names carry no dotted qualifier.
        /// </summary>
        public static ObjectDefinition[] AuditedDataViewsToAnalyzerTables =
        {
            new ObjectDefinition("AuditAttributeDataView", Jalnora.Genexus.Common.ObjClass.DataView),
            new ObjectDefinition("AuditEntityDataView", Jalnora.Genexus.Common.ObjClass.DataView),
            new ObjectDefinition("AuditEntityTableDataView", Jalnora.Genexus.Common.ObjClass.DataView),
            new ObjectDefinition("AuditTableAttributeDataView", Jalnora.Genexus.Common.ObjClass.DataView),
            new ObjectDefinition("AuditTableDataView", Jalnora.Genexus.Common.ObjClass.DataView)
        };

        /// <summary>
        /// Reading this property has a side effect: each read creates the AuditScripts folder under
        /// WebTargetPath if it is absent, so the returned path exists unless creation throws.
        /// </summary>
        public static string ScriptsFileFullDirectory
        {
            get
            {
                string directory = Path.Combine(LanviRa.Utils.Context.WebTargetPath, "AuditScripts");
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                return directory;
            }
        }
        /// <summary>
        /// If module is null, the base scripts folder is returned. Otherwise a subfolder named
        /// after the module's qualified name is appended and created through FileUtils.
        /// </summary>
        public static string GetScriptsFileFullDirectory(Jalnora.Architecture.Common.Objects.Module module)
        {
            string directory = ScriptsFileFullDirectory;
            if (module != null)
            {
                directory = Path.Combine(directory, module.QualifiedNameString);
                FileUtils.CreateDirectory(directory);
            }
            return directory;
        }

        /// <summary>
        /// Returns false when there is no audit data store. Otherwise it overwrites the store's
        /// Dbms with the default store's value and saves the model, so a mismatch is corrected as a
        /// side effect before Context.AuditDBMS decides whether the DBMS is supported.
        /// </summary>
        public static bool IsValidAuditDBMS()
        {
            Jalnora.Genexus.Common.Entities.GxDataStore ds = Context.AuditDatastore;
            if (ds == null)
                return false;
            Jalnora.Genexus.Common.Entities.GxDataStore defaultDs = LanviRa.Utils.KnowledgeBase.DataStore.Default;
            if (ds.Dbms != defaultDs.Dbms)
            {
                ds.Dbms = defaultDs.Dbms;
                ds.Model.Save();
            }
            if (Context.AuditDBMS != null)
                return true;
            // If the numeric value maps to a DbmsType member, the message shows that member's
            // name; otherwise it shows the raw value.
            if (Enum.IsDefined(typeof(Jalnora.Genexus.Common.Entities.DbmsType), defaultDs.Dbms))
                TALTALINOutput.Error(string.Format("DBMS '{0}' is not supported by {1}.", (Jalnora.Genexus.Common.Entities.DbmsType)defaultDs.Dbms, "K2B Audit"), null);
            else
                TALTALINOutput.Error(string.Format("DBMS '{0}' is not supported by {1}.", defaultDs.Dbms, "K2B Audit"), null);
            return false;
        }

        public static bool CheckAnalyzedKbObjects(KBModel model, bool warn)
        {

            // All stops at the first object that ObjectExists reports missing, so later objects
            // are never passed to ObjectExists. An empty list would yield true.
            return AuditBasicObjectsRoot.All(od => LanviRa.Utils.KBObjectUtils.ObjectExists(model, od.TypeGuid, od.QualifiedName, warn));

        }
        public static bool CheckAnalyzerKbObjects(KBModel model, bool warn)
        {

            // Uses the same short-circuit check, applied to the analyzer UI and batch objects.
            return AuditAnalyzerMainObjects.All(od => LanviRa.Utils.KBObjectUtils.ObjectExists(model, od.TypeGuid, od.QualifiedName, warn));

        }
        public static bool CheckDataViews(KBModel model, bool warn)
        {

            // Uses the same short-circuit check, applied to the five audit data views.
            return AuditedDataViewsToAnalyzerTables.All(od => LanviRa.Utils.KBObjectUtils.ObjectExists(model, od.TypeGuid, od.QualifiedName, warn));

        }
    }
}
