/*
 * Installs or updates the K2B Audit objects in a knowledge base model according to its audit role.
 * Task unpacks the thread parameters, clears the default output window and calls Do. Do opens an
 * output section, runs the import, analyzer setup and data view removal steps for the role, and
 * then sets the version to current. The steps are chained with short-circuit &&, so a failing step
 * skips the ones after it, and any exception is reported and turns the result false.
 */
using System;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using LanviRa.Utils;
using Jalnora.TALTALIN.Packages.Audit.Versioning;

namespace Jalnora.TALTALIN.Packages.Audit
{
    public class Install: Threading
    {
        public Install():base(true){}

        /// <summary>
        /// The parameters must come in this order: model, data store flag, new role, previous role.
        /// A missing entry or a value of another type throws here, before the output is cleared and
        /// outside Do's try block.
        /// </summary>
        public override bool Task(params object[] parameters)
        {
            var model = (KBModel) parameters[0];
            var auditDataStoreCreated = (bool) parameters[1];
            var role = (AuditKnowledgebaseRole) parameters[2];
            var oldRole = (AuditKnowledgebaseRole) parameters[3];

            //Cleaning Output each time the installation runs
            TALTALINOutput.Clear(TALTALINOutput.DefaultWindow);

            // Passing false for forced lets the up-to-date checks skip imports that are not
            // needed.
            return Do(model, false, auditDataStoreCreated, role, oldRole);
        }

        /// <summary>
        /// forced bypasses the up-to-date checks. A role outside the three cases runs no step, so
        /// the result depends only on EndSection.
        /// </summary>
        public static bool Do(KBModel model, bool forced,bool auditDataStoreCreated,AuditKnowledgebaseRole role,
            AuditKnowledgebaseRole oldRole)
        {
            TALTALINOutput.StartSection("K2B Audit installation", TALTALINOutput.DefaultWindow);
            var result = true;

            try
            {
                switch (role)
                {
                    case AuditKnowledgebaseRole.Audited:
                        result = result && UpdateAuditObjects(model, forced);
                        var auditDataStore = Context.AuditDatastore;
                        // The data store is created only when the object update succeeded and
                        // Context has none yet.
                        if (result && auditDataStore == null)
                            auditDataStore = Context.CreateAuditDatastore();

                        // if this step fails, Dataviews to Analyzer are not imported
                        if (forced || !BasicObjects.CheckDataViews(model, false))
                        {
                            result = result && ImportExport.ImportXPZ("DataViewsToAnalyzer-Audit.xpz", "Packages\\LanviRa\\Audit", model,
                                Utils.DefaultAuditImportOptions,
                                "Import Dataviews to Analyzer Knowledge Base");
                        }


                        // The version is set only if every earlier && step succeeded, so a failed
                        // XPZ import leaves it unchanged.
                        result = result && Versioning.Upgrade.SetVersionToCurrent();

                        break;

                    case AuditKnowledgebaseRole.Analyzer:
                        result = result && UpdateAuditAnalyzerObjects(model, forced);
                        if (result) RemoveDataViews(model);
                        result = result && Versioning.Upgrade.SetVersionToCurrent();


                        break;

                    case AuditKnowledgebaseRole.AllRoles:
                        result = result && UpdateAuditObjects(model, forced);
                        // Data views are removed only after a successful object update.
                        if (result) RemoveDataViews(model);

                        //Removing Transactions (remain there after the models upgrade)

                        BasicObjects.AuditBasicObjectsRoot
                            .Where(x => x.TypeGuid == ObjClass.Transaction).All(od =>
                            {
                                // Enumerable.All stops at the first transaction whose delete
                                // returns false, and its outcome is discarded, so this removal
                                // runs whatever result is and does not change it.
                                return KBObjectUtils.Delete(model, od.TypeGuid, od.QualifiedName);
                            });

                        result = result && UpdateAuditAnalyzerObjects(model, forced);

                        result = result && Versioning.Upgrade.SetVersionToCurrent();


                        break;
                }
            }
            catch (Exception e)
            {
                TALTALINOutput.Error(e);
                result = false;
            }
            finally
            {
                // The non-short-circuit & makes EndSection run even when result is already false.
                // An exception is reported and makes the result false.
                result = TALTALINOutput.EndSection() & result;
            }

            return result;
        }

        /// <summary>
        /// Reruns the analyzer setup when forced or when the model check fails. The datastore and
        /// scheme names are generated afterwards, whatever the setup returned.
        /// </summary>
        static bool UpdateAuditAnalyzerObjects(KBModel model, bool forced)
        {
            var result = true;

            //model validation
            if (!forced && BasicObjects.CheckAnalyzerKbObjects(model, false))
            {
                TALTALINOutput.Message("K2B Audit Analyzer objects are up to date.");
            }
            else
            {
                result = result && Setup.AnalyzerKB(model);
            }


            ReorganizeAudit.GenerateTALTALINAuditDatastoreName(model);
            ReorganizeAudit.GenerateTALTALINAuditSchemeName(model);

            return result;
        }

        /// <summary>
        /// Returns true without importing when not forced and the model check passes. Otherwise it
        /// imports the basic objects except the never-overwrite list, then checks the active
        /// language versions even if the import failed.
        /// </summary>
        static bool UpdateAuditObjects(KBModel model, bool forced)
        {
            var result = true;

            var options = Utils.DefaultAuditImportOptions;

            //model validation
            if (!forced && BasicObjects.CheckAnalyzedKbObjects(model, false))
            {
                TALTALINOutput.Message("K2B Audit basic objects are up to date.");
                return result;
            }

            //Do not reimport objects that must never be overwritten (Audit events has to remain while reorganization duplicates the table)
            options.ImportType = new ImportExport.ImportAllButTheseImportType(ImportExport.NeverOverwriteObjects);

            result = result && ImportExport.ImportXPZ("K2BAuditBasicObjects.xpz", "Packages\\LanviRa\\Audit", model, options,
                "Import K2B Audit basic objects");


            Language.Versioning.Instance.CheckActiveLanguagesVersions(model);

            return result;
        }

        /// <summary>
        /// Enumerable.All stops at the first data view whose delete returns false, and the caller
        /// gets no outcome.
        /// </summary>
        static void RemoveDataViews(KBModel model)
        {
            BasicObjects.AuditedDataViewsToAnalyzerTables.All(od =>
            {
                return KBObjectUtils.Delete(model, od.TypeGuid, od.QualifiedName);
            });
        }
    }
}
