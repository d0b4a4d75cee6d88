/*
 * Compares the audited tables of a production model with those of a design model and turns the
 * differences into generated audit reorganization code. AnalyzeChanges fills a Data list with one
 * Change object per table, or per table and trigger mode. GenerateChanges then feeds that list to
 * three writers: a reorganization procedure that drops and creates triggers, a SQL script with the
 * same statements, and a metadata procedure. It also regenerates rebuild objects when needed and
 * removes trigger sources of tables that left audit. A per-model ImpactAnalysisState tracks the
 * step reached: Generate records who produced the code, Execute runs it and marks it Running, and
 * ResetState clears it on later build or impact events.
 */
using Jalnora.Architecture.Common.Location;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KBObjectUtils = LanviRa.Utils.KBObjectUtils;

namespace Jalnora.TALTALIN.Packages.Audit.Versioning
{
    /// <summary>
    /// Analyzes changes between the production and design model and generates Genexus code, to be integrated
    /// into the audit reorganization procedure, to keep the audit triggers and audit metadata compatible with design.
    /// </summary>
    public partial class ImpactAnalysis : Threading
    {
        /// <summary>
        /// Procedure whose qualified name wraps the datastore-name procedure call when the
        /// reorganization procedure assigns DatastoreDbmsVar (see the AssignVariable step in
        /// UpdateReorganizationProcedure).
        /// </summary>
        private static readonly ObjectDefinition DatastoreDbmsProc = new ObjectDefinition("K2BDatastoreDbms", Jalnora.Genexus.Common.ObjClass.Procedure);
        /// <summary>
        /// Buffer variable in the generated procedure: each drop or create statement is assigned to
        /// it and then passed with DatastoreDbmsVar to ExecuteSQL.
        /// </summary>
        private static readonly VariableDefinition SqlCmdVar = new VariableDefinition("SqlCmd", FieldDefinition.DataTypes.VarChar, 20480);

        /// <summary>
        /// Number of changes written to the reorganization procedure before a new subroutine is started.
        /// </summary>
        private const int GenerateSubEveryXChanges = 30;

        /// <summary>
        /// Model where the audit impact analysis objects are located
        /// </summary>
        private readonly KBModel GenerateToModel;

        /// <summary>
        /// Backing field for DatastoreDbmsVar; stays null until the property is first read.
        /// </summary>
        private VariableDefinition m_datastoreDbmsVar;

        /// <summary>
        /// Variable holding the datastore DBMS, used by the reorganization procedure.
        /// </summary>
        public VariableDefinition DatastoreDbmsVar
        {
            get
            {
                // Built lazily because it needs the DBMS domain looked up in GenerateToModel,
                // which is only known once the constructor has run; later reads reuse the same
                // definition.
                if (m_datastoreDbmsVar == null)
                {
                    m_datastoreDbmsVar = new VariableDefinition("DatastoreDbms", CommonObjects.DbmsDomain.GetExisting<Jalnora.Genexus.Common.Objects.Domain>(this.GenerateToModel));
                }
                return m_datastoreDbmsVar;
            }
        }

        /// <summary>
        /// Creates an analyzer whose output is saved in the target model.
        /// </summary>
        /// <param name="generateToModel">
        /// Model where the audit impact analysis objects are located. Since it will execute background actions,
        /// this model should be passed and not obtained from Context because it might no longer be the context model by
        /// the time it will be used.
        /// </param>
        public ImpactAnalysis(KBModel generateToModel)
        {
            // Every generated object, script directory lookup aside, is read from or saved to this
            // model, not to the current context model.
            this.GenerateToModel = generateToModel;
        }

        /// <summary>
        /// Runs the impact analysis in the background, comparing two knowledge bases.
        /// </summary>
        /// <param name="designModel">kb in design mode</param>
        /// <param name="prodModel">production knowledge base</param>
        /// <param name="targetModule">
        /// Module where the impact analysis code will be generated. If not defined, the code will be generated
        /// in the root module.
        /// </param>
        /// <returns>the result of queuing the background task</returns>
        public bool ExecuteBg(KBModel designModel, KBModel prodModel, Module targetModule)
        {
            // Convenience form: uses the default reorganization procedures, does not run them
            // afterwards and disables rebuild code generation, so GenerateRebuild stays false
            // whatever changes are found.
            return ExecuteBg(designModel, prodModel, LanviRa.Utils.CommonObjects.ReorganizationProc, LanviRa.Utils.CommonObjects.ReorganizeMetadataProc, false, targetModule, false);
        }

        /// <summary>
        /// Runs the impact analysis in the background, comparing two knowledge bases.
        /// </summary>
        /// <param name="designModel">kb in design mode</param>
        /// <param name="prodModel">production knowledge base</param>
        /// <param name="reorganizationProc">Reorganization procedure to be updated</param>
        /// <param name="reorganizeMetadataProc">Metadata reorganization procedure to be updated</param>
        /// <param name="run">true if the reorganization will be run after generating the reorg procedures</param>
        /// <param name="targetModule">
        /// Module where the impact analysis code will be generated. If not defined, the code will be generated
        /// in the root module.
        /// </param>
        /// <param name="rebuildEnabled">If not set, rebuild code will not be generated.</param>
        /// <returns>the result of queuing the background task</returns>
        public bool ExecuteBg(KBModel designModel, KBModel prodModel, ObjectDefinition reorganizationProc,
             ObjectDefinition reorganizeMetadataProc, bool run = true, Module targetModule = null, bool rebuildEnabled = true)
        {
            // The array order is a contract with Task, which reads the values back by position 0
            // to 6 and casts each one; reordering either side breaks the casts.
            return Enqueue(new object[] { designModel, prodModel, reorganizationProc, reorganizeMetadataProc, run, targetModule,
                rebuildEnabled });
        }

        /// <summary>
        /// Task to do in the background
        /// </summary>
        /// <param name="parameters">Parameters needed to handle the background task</param>
        /// <returns>The return code of the task</returns>
        public override bool Task(params object[] parameters)
        {
            bool doAudit;
            KBModel designModel;
            KBModel prodModel;
            ObjectDefinition reorganizationProc;
            ObjectDefinition reorganizeMetadataProc;
            bool run;
            Module targetModule;
            bool rebuildEnabled;
            string outputWindow;
            ImpactAnalysis.Data changes;
            OutputMessages analysisMessages;

            doAudit = false;
            // Unpacks the arguments queued by ExecuteBg, in the same order they were packed.
            designModel = (KBModel)parameters[0];
            prodModel = (KBModel)parameters[1];
            reorganizationProc = (ObjectDefinition)parameters[2];
            reorganizeMetadataProc = (ObjectDefinition)parameters[3];
            run = (bool)parameters[4];
            targetModule = (Module)parameters[5];
            rebuildEnabled = (bool)parameters[6];

            // Messages written during the analysis are captured so they can be replayed in the
            // default window later, after that window is cleared before running.
            outputWindow = "Build";
            TALTALINOutput.Clear(outputWindow);
            TALTALINOutput.StartCapture(outputWindow);
            AnalyzeChanges(designModel, prodModel, outputWindow, out changes);
            analysisMessages = TALTALINOutput.EndCapture();

            // With no changes there is nothing to generate or run, and the task returns false.
            if (changes.AuditReorganizationRequired)
            {
                // The analysis leaves these fields at their defaults, so the caller's choices are
                // copied in before generation reads them.
                changes.TargetModule = targetModule;
                changes.ReorganizationProcedure = reorganizationProc;
                changes.ReorganizeMetadataProc = reorganizeMetadataProc;
                changes.RebuildEnabled = rebuildEnabled;
                // Passes this instance as the thread argument; doAudit is true only if all three
                // update steps in GenerateChanges succeeded.
                doAudit = GenerateChanges(changes, designModel, prodModel, Context.AuditDBMS, Jalnora.TALTALINAudit.Entities.Settings.Instance, this);
                if (doAudit && run)
                {
                    // Generated code is only run when the settings property allows it; otherwise a
                    // warning points the user to that property.
                    if (ExecuteCreateTriggersCodeProperty.Instance.GetValue(Jalnora.TALTALINAudit.Entities.Settings.Instance))
                    {
                        TALTALINOutput.Clear(TALTALINOutput.DefaultWindow);
                        TALTALINOutput.Messages(analysisMessages, TALTALINOutput.DefaultWindow);
                        // Set when any change is a TableRenamed or an
                        // AttributeNameOrDatatypeChanged; the audit code then depends on a
                        // database reorganization that has not happened yet, so nothing is run.
                        if (changes.DatabaseReorganizationRequired)
                        {
                            Procedure reorganization;

                            // Looked up only to position the error on its source; if the procedure
                            // does not exist in the design model, the position gets a null part.
                            reorganization = KBObjectUtils.Get<Procedure>(designModel, LanviRa.Utils.CommonObjects.ReorganizationProc, null);
                            TALTALINOutput.Error("K2B Audit impact analysis cannot be executed as a database reorganization is required. Execute the database reorganization and then the " + LanviRa.Utils.CommonObjects.ReorganizationProc.QualifiedNameStr + " program.", new KBObjectPosition(reorganization == null ? null : reorganization.ProcedurePart), null);
                        }
                        else
                        {
                            // Runs in GenerateToModel, the model where the procedure was just
                            // saved.
                            RunReorganizationProc(GenerateToModel);
                        }
                    }
                    else
                    {
                        TALTALINOutput.Warning("K2B Audit triggers impact analysis code generated. It was NOT executed as stated by the value of " + ExecuteCreateTriggersCodeProperty.Instance.DisplayName + ".", new KBObjectPropertyPosition(Jalnora.TALTALINAudit.Entities.Settings.Instance, ExecuteCreateTriggersCodeProperty.Instance.Name), outputWindow);
                    }
                }
            }

            // True means code was generated, even if it was not executed.
            return doAudit;
        }

        /// <summary>
        /// If true, the audit reorganization program will be updated with metadata reorganization code and impact analysis will be made automatically.
        /// </summary>
        public static bool Enabled
        {
            get
            {
                // It doesn't require additional actions if the KB doesn't have a model that is audited
                return Utils.IsAudited();
            }
        }

        /// <summary>
        /// Generates code for the audit reorganization procedures.
        /// </summary>
        /// <param name="designModel">design model</param>
        /// <param name="prodModel">production model</param>
        /// <param name="callingEvent">
        /// Event that triggered the change analysis (before or after the build takes place).
        /// </param>
        /// <param name="mainEntityKey">Object being executed, if any</param>
        /// <returns>
        /// True if and only if the code was actually generated.
        /// </returns>
        public bool Generate(KBModel designModel, KBModel prodModel, CallingEvent callingEvent, EntityKey mainEntityKey = null)
        {
            bool doAudit;
            string outputWindow;

            // All output of this path goes to the Build window, which also becomes the current
            // window for helper messages.
            outputWindow = "Build";
            TALTALINOutput.CurrentWindow = outputWindow;
            if (!Enabled)
            {
                return false;
            }

            // Generating against settings that still need migration or upgrade could produce code
            // for an outdated layout, so the analysis is skipped with a warning.
            if (Jalnora.TALTALINAudit.Entities.Settings.Instance.NeedsMigration || Jalnora.TALTALINAudit.Entities.Settings.Instance.NeedsUpgrade)
            {
                TALTALINOutput.Warning("K2B Audit impact analysis not executed. Version migration or upgrade is pending.", outputWindow);
                return false;
            }

            if (!ExecuteImpactAnalysisOnBuild.Instance.GetValue())
            {
                return false;
            }

            if (Context.IsRunningReorganizationObject(designModel, mainEntityKey))
            {
                // Recursive execution may happen if the reorganization object itself is being executed
                return false;
            }

            // Since we're going to push code, ensure there was no other code being pushed
            if (ImpactAnalysisState.Instance.GetValue(designModel) != BuildState.None)
            {
                // A state other than None means generated code is still waiting to be run or is
                // running; generating again would overwrite it.
                return false;
            }

            // When production has no audit at all there is nothing to compare, so the event is
            // forced to AfterCreate and the full create code is generated instead of differences.
            if (!Utils.IsAudited(Jalnora.TALTALINAudit.Entities.Settings.Get(prodModel)))
            {
                callingEvent = CallingEvent.AfterCreate;
            }

            TALTALINOutput.Message(
                "K2B Audit impact analysis automatically executed as stated by the value of '" +
                ExecuteImpactAnalysisOnBuild.Instance.DisplayName + "' property",
                new KBObjectPropertyPosition(Jalnora.TALTALINAudit.Entities.Settings.Instance,
                    ExecuteImpactAnalysisOnBuild.Instance.Name), outputWindow);
            // Sets the model's state back to None before generation; it only moves to a Generated
            // state below if generation succeeds.
            ImpactAnalysisState.Instance.Reset(designModel);

            if (callingEvent == CallingEvent.AfterCreate)
            {
                doAudit = ReorganizeAudit.Generate(designModel, outputWindow, null);
            }
            else
            {
                doAudit = this.Generate(designModel, prodModel);
            }

            // Records who generated the code so Execute knows which procedure to run and
            // ResetState knows when to discard it. Example: BeforeBuild and AfterBuild both fall
            // to the last branch and store GeneratedByBuild.
            if (doAudit)
            {
                // Set current build state
                if (callingEvent == CallingEvent.AfterImpact)
                {
                    ImpactAnalysisState.Instance.SetValue(designModel, BuildState.GeneratedByImpact);
                }
                else if (callingEvent == CallingEvent.AfterCreate)
                {
                    ImpactAnalysisState.Instance.SetValue(designModel, BuildState.GeneratedByCreate);
                }
                else
                {
                    ImpactAnalysisState.Instance.SetValue(designModel, BuildState.GeneratedByBuild);
                }
            }
            return doAudit;
        }

        /// <summary>
        /// Runs the generated code, depending on the state left by <see cref="Generate(KBModel, KBModel, CallingEvent, EntityKey)"/>.
        /// </summary>
        /// <param name="model">model whose generated code will be executed</param>
        /// <returns>
        /// True if and only if the code was actually executed.
        /// </returns>
        public static bool Execute(KBModel model)
        {
            bool doAudit;
            BuildState state;

            // Dispatches on the state left by Generate; Running means a previous run already
            // started, so it is cleared and nothing is executed.
            state = ImpactAnalysisState.Instance.GetValue(model);
            switch (state)
            {
                case BuildState.GeneratedByBuild:
                case BuildState.GeneratedByImpact:
                    // Both impact and build generations produce the reorganization procedure, so
                    // both run it; it sets the state to Running itself.
                    RunReorganizationProc(model);
                    doAudit = true;
                    break;
                case BuildState.GeneratedByCreate:
                    // The create procedure needs the analyzer knowledge base; with an audited or
                    // logged KB and an empty directory property it only warns. The state stays
                    // GeneratedByCreate and the method still returns true.
                    if (Utils.IsAuditedOrLoggedKb && string.IsNullOrEmpty(AuditAnalyzerKbDirectoryProperty.GetStringValue()))
                    {
                        TALTALINOutput.Warning(string.Format("Cannot run {0} yet. The {1} does not exist (property '{2}' is empty). Choose the {3}/Create audit triggers menu option or create it manually.",
                            LanviRa.Utils.CommonObjects.CreateAuditTriggersMain, "Analyzer Knowledge Base", AuditAnalyzerKbDirectoryProperty.Instance.DisplayName, "K2B Audit"), TALTALINOutput.CurrentWindow);
                    }
                    else
                    {
                        RunCreateProc(model);
                    }
                    doAudit = true;
                    break;
                case BuildState.None:
                    // Code was not generated
                    doAudit = false;
                    break;
                case BuildState.Running:
                    ImpactAnalysisState.Instance.Reset(model);
                    doAudit = false;
                    break;
                default:
                    // Guards against BuildState values added later without a case here.
                    throw new ArgumentOutOfRangeException(string.Format("Unknown {0} impact analysis execution status: {1}", "K2B Audit", state));
            }

            return doAudit;
        }

        /// <summary>
        /// Resets the state in cache to none in the following situations:
        /// 
        /// <list type="bullet">
        /// <item>When the code was generated by the build procedure and the call is <see cref="CallingEvent.AfterBuild"/></item>
        /// <item>When the code was generated by the impact analysis procedure and the call is <see cref="CallingEvent.BeforeImpact"/></item>
        /// <item>When the code was generated by the Create procedure and the call is <see cref="CallingEvent.BeforeImpact"/></item>
        /// </list>
        /// </summary>
        /// <param name="designModel">design model</param>
        /// <param name="callingEvent">Event that triggered the reset</param>
        public static void ResetState(KBModel designModel, CallingEvent callingEvent)
        {
            BuildState value;

            // Only clears a Generated state when the event matches the one that discards it;
            // Running and None are left unchanged, and any other event keeps the state.
            value = ImpactAnalysisState.Instance.GetValue(designModel);
            switch (value)
            {
                case BuildState.GeneratedByBuild:
                    if (callingEvent == CallingEvent.AfterBuild)
                    {
                        // Do not execute, just reset for next time
                        ImpactAnalysisState.Instance.Reset(designModel);
                    }
                    break;
                case BuildState.GeneratedByImpact:
                    if (callingEvent == CallingEvent.BeforeImpact)
                    {
                        // Do not execute, just reset for next time
                        ImpactAnalysisState.Instance.Reset(designModel);
                    }
                    break;
                case BuildState.GeneratedByCreate:
                    if (callingEvent == CallingEvent.BeforeImpact)
                    {
                        ImpactAnalysisState.Instance.Reset(designModel);
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs the procedure to create the audit objects.
        /// </summary>
        /// <param name="model">model to execute the create procedure</param>
        private static void RunCreateProc(KBModel model)
        {
            AuditDBMS currentPlatform;

            // Marked Running before building, so a later Execute call sees Running and resets
            // instead of starting the same code twice.
            ImpactAnalysisState.Instance.SetValue(model, BuildState.Running);
            currentPlatform = Context.GetDefaultDBMS(model);
            // The initialization script is executed only when CreateInitializationScript reports
            // true.
            if (Setup.CreateInitializationScript(model, currentPlatform))
            {
                Setup.ExecuteInitializationScript(model, currentPlatform);
            }
            // GetExisting is expected to find the create procedure in the model; its key is what
            // gets built and run.
            LanviRa.Utils.Context.BuildAndRun(model, LanviRa.Utils.CommonObjects.CreateAuditTriggersMain.GetExisting<Procedure>(model).Key);
        }

        /// <summary>
        /// Runs the audit reorganization procedure.
        /// </summary>
        /// <param name="model">The model whose reorganization procedure will be run</param>
        private static void RunReorganizationProc(KBModel model)
        {
            AuditDBMS currentPlatform;

            // Same sequence as RunCreateProc: mark Running, prepare the DBMS initialization
            // script, then build and run, here with the reorganization procedure.
            ImpactAnalysisState.Instance.SetValue(model, BuildState.Running);
            currentPlatform = Context.GetDefaultDBMS(model);
            if (Setup.CreateInitializationScript(model, currentPlatform))
            {
                Setup.ExecuteInitializationScript(model, currentPlatform);
            }
            LanviRa.Utils.Context.BuildAndRun(model, LanviRa.Utils.CommonObjects.ReorganizationProc.GetExisting<Procedure>(model).Key);
        }

        /// <summary>
        /// Analyzes the changes and generates the code for the default reorganization procedures.
        /// </summary>
        private bool Generate(KBModel designModel, KBModel prodModel, Threading thread = null)
        {
            AuditDBMS currentPlatform;
            Jalnora.TALTALINAudit.Entities.Settings settings;
            Data changes;

            // Uses the context audit DBMS and global settings rather than values taken from the
            // models.
            currentPlatform = Context.AuditDBMS;
            settings = Jalnora.TALTALINAudit.Entities.Settings.Instance;
            AnalyzeChanges(designModel, prodModel, "Build", out changes);
            // Always targets the default procedures; TargetModule stays null, so metadata
            // procedure names are qualified by each table's transaction.
            changes.ReorganizationProcedure = LanviRa.Utils.CommonObjects.ReorganizationProc;
            changes.ReorganizeMetadataProc = LanviRa.Utils.CommonObjects.ReorganizeMetadataProc;
            // Nothing changed: no code is generated and false tells Generate not to record a
            // Generated state.
            if (!changes.AuditReorganizationRequired)
            {
                return false;
            }
            return GenerateChanges(changes, designModel, prodModel, currentPlatform, settings, thread);
        }

        /// <summary>
        /// Generates the reorganization procedures and scripts for the given changes.
        /// </summary>
        private bool GenerateChanges(Data changes, KBModel designModel, KBModel prodModel, AuditDBMS currentPlatform,
            Jalnora.TALTALINAudit.Entities.Settings settings, Threading thread = null)
        {
            string designModelName, prodModelName;
            string[] comments;
            bool doAudit;

            // Design models are named by their KB version, other models by their own name, for the
            // section title and the header comments.
            GetAnalyzedModelsNames(designModel, prodModel, out designModelName, out prodModelName);
            TALTALINOutput.StartSection("Generating reorganization code for changes in K2B Audit definitions from '" + prodModelName + "' to '" + designModelName + "'", "Build");
            // Written as header comments into both the procedure source and the SQL script.
            comments = new string[]
            {
                "DBMS " + currentPlatform.Description,
                "Reorganization code for changes to '" + prodModelName + "' in '" + designModelName + "'"
            };
            // The non-short-circuit & runs all three updates even after one fails, so each
            // artifact is still written; the result is true only if the change list is non-empty
            // and every update returned true.
            doAudit = changes.AuditReorganizationRequired;
            doAudit = UpdateReorganizationProcedure(currentPlatform, settings, changes, comments) & doAudit;
            doAudit = UpdateReorganizationScript(GenerateToModel, currentPlatform, settings, changes, comments) & doAudit;
            doAudit = UpdateReorganizeMetadataProcedure(GenerateToModel, settings, changes, comments) & doAudit;
            // Rebuild objects are regenerated only when a change needs them and the caller allowed
            // it; mode and condition changes alone never trigger this.
            if (changes.GenerateRebuild)
            {
                ReorganizeAudit.GenerateCreateAuditMetadataProcedure(GenerateToModel, currentPlatform);
                ReorganizeAudit.GenerateCreateAllTriggersScript(GenerateToModel, currentPlatform);
                ReorganizeAudit.GenerateGetAllAuditedTables(GenerateToModel);
            }
            // Runs after the procedures are generated, deleting trigger sources that belong to
            // removed or renamed production tables.
            RemoveSourcesNoLongerNeeded(GenerateToModel, changes, currentPlatform, settings);
            TALTALINOutput.EndSection();
            return doAudit;
        }

        private static Table FindTableByName(List<Table> tables, Table table)
        {
            // Name comparison ignores case, so "Customer" and "CUSTOMER" count as the same table.
            return tables.Find(x => String.Compare(x.Name, table.Name, true) == 0);
        }

        private static Table FindTableById(List<Table> tables, Table table)
        {
            // Matches by object Id, which is what lets a renamed table be found.
            return tables.Find(x => x.Id == table.Id);
        }

        /// <summary>
        /// Finds a table by name, or by id if no table has the same name.
        /// </summary>
        private static Table FindTable(List<Table> tables, Table table)
        {
            Table found;

            // Name wins over Id. Example: production table Customer with Id 42 renamed in design
            // to Client with Id 42: no name match, the Id lookup returns Client, and the names
            // differ, so AnalyzeChanges records a TableRenamed.
            found = FindTableByName(tables, table);
            if (found == null)
            {
                found = FindTableById(tables, table);
            }
            return found;
        }

        /// <summary>
        /// Returns the first associated transaction that is audited, or the best associated transaction if none is.
        /// </summary>
        private static Transaction GetAuditedTransaction(Table table)
        {
            // Returns the first audited transaction in AssociatedTransactions order.
            foreach (Transaction transaction in table.AssociatedTransactions)
            {
                if (HasAuditProperty.Instance.GetValue(transaction))
                {
                    return transaction;
                }
            }
            // Fallback so callers always get a transaction to read trigger settings from, even if
            // none has the audit property.
            return table.BestAssociatedTransaction;
        }

        /// <summary>
        /// Fills in the data with changes to be made to the K2B Audit reorganization.
        /// </summary>
        /// <param name="designModel">design model</param>
        /// <param name="prodModel">production model</param>
        /// <param name="outputWindow">window to log analysis information</param>
        /// <param name="changes">The changes that will be performed against the database. If no
        /// changes were found, the number of changes will be 0</param>
        private static void AnalyzeChanges(KBModel designModel, KBModel prodModel, string outputWindow, out Data changes)
        {
            string designModelName, prodModelName, authorizationMessage;
            List<Table> designAudited, prodAudited;

            // Changes starts empty and is always assigned, so callers can read it even when the
            // method returns early.
            changes = new Data();
            GetAnalyzedModelsNames(designModel, prodModel, out designModelName, out prodModelName);
            TALTALINOutput.StartSection("Analyze changes in K2B Audit definitions from '" + prodModelName + "' to '" + designModelName + "'", outputWindow);
            // Authorization is checked for the transactions to audit in the context model; on
            // failure the error is logged and changes stays empty, so callers see
            // AuditReorganizationRequired false.
            if (!Package.CheckAuthorization(AuditGenerator.TransactionsToAudit(LanviRa.Utils.Context.Model), out authorizationMessage))
            {
                TALTALINOutput.Error(authorizationMessage, outputWindow);
                return;
            }

            // Copied into lists so both the Find-based lookups and the two passes below work on
            // fixed snapshots.
            designAudited = new List<Table>(ReorganizeAudit.GetAuditedTables(designModel));
            prodAudited = new List<Table>(ReorganizeAudit.GetAuditedTables(prodModel));

            foreach (var prodTable in prodAudited)
            {
                Transaction prodTransaction;
                Table designTable;

                prodTransaction = GetAuditedTransaction(prodTable);
                // First pass, production side: each audited production table yields at most one
                // structural change, or zero or more per-mode changes.
                designTable = FindTable(designAudited, prodTable);
                // No match by name or Id in design means the table left audit.
                if (designTable == null)
                {
                    changes.Add(new TableNoLongerAudited(prodTransaction, prodTable));
                }
                else
                {
                    Transaction designTransaction;

                    designTransaction = GetAuditedTransaction(designTable);
                    // Matched by Id only: a rename is reported and attribute and mode differences
                    // are not examined, since the whole table is recreated.
                    if (String.Compare(designTable.Name, prodTable.Name, true) != 0)
                    {
                        changes.Add(new TableRenamed(prodTransaction, prodTable, designTransaction, designTable));
                    }
                    else
                    {
                        TALTALINAuditHelpers.AuditAttributeCollection prodAtts;
                        TALTALINAuditHelpers.AuditAttributeCollection designAtts;

                        // Attributes are taken through each side's audited transaction, so the
                        // comparison reflects what each model would audit.
                        prodAtts = TALTALINAuditHelpers.GetAuditableAttributes(prodTransaction, prodTable);
                        designAtts = TALTALINAuditHelpers.GetAuditableAttributes(designTransaction, designTable);
                        // A different attribute set takes priority over renames or type changes;
                        // only identical sets go on to NamesOrTypesChanged.
                        if (!LanviRa.Utils.Lists.Equal(prodAtts, designAtts))
                        {
                            changes.Add(new AttributesAddedOrRemovedFromAudit(prodTransaction, prodTable, designTransaction, designTable));
                        }
                        else if (NamesOrTypesChanged(prodAtts, designAtts))
                        {
                            // Recorded as a subclass of AttributesAddedOrRemovedFromAudit, so the
                            // generators treat it the same way while it also flags a database
                            // reorganization.
                            changes.Add(new AttributeNameOrDatatypeChanged(prodTransaction, prodTable, designTransaction, designTable));
                        }
                        else
                        {
                            // Same structure: each trigger mode is compared separately and can add
                            // its own change. Example: insert enabled in both with a changed
                            // condition and delete only in production gives AuditConditionChanged
                            // for insert and AuditModeDisabled for delete.
                            foreach (Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode in Enum.GetValues(typeof(Constants.AUDIT_PROC_DBMS_OPERATION_VALUES)))
                            {
                                bool prodEnabled, designEnabled;

                                prodEnabled = CreateAuditTriggers.TriggerEnabled(mode, prodTransaction);
                                designEnabled = CreateAuditTriggers.TriggerEnabled(mode, designTransaction);

                                // Enabling and disabling are checked first; the condition is
                                // compared only when the mode is enabled in both or in neither.
                                if (prodEnabled && !designEnabled)
                                {
                                    changes.Add(new AuditModeDisabled(designTransaction, designTable, mode));
                                }
                                else if (!prodEnabled && designEnabled)
                                {
                                    changes.Add(new AuditModeEnabled(designTransaction, designTable, mode));
                                }
                                else if (CreateAuditTriggers.GetTriggerCondition(mode, prodTransaction) != CreateAuditTriggers.GetTriggerCondition(mode, designTransaction))
                                {
                                    changes.Add(new AuditConditionChanged(designTransaction, designTable, mode));
                                }
                            }
                        }
                    }
                }
            }

            // Second pass, design side: tables without a production match by name or Id are new to
            // audit; renamed tables match by Id and are skipped here.
            foreach (var designTable in designAudited)
            {
                if (FindTable(prodAudited, designTable) == null)
                {
                    changes.Add(new TableStartedToBeAudited(GetAuditedTransaction(designTable), designTable));
                }
            }

            // Not reached on the authorization failure path, which returns earlier.
            if (!changes.AuditReorganizationRequired)
            {
                TALTALINOutput.Message("No changes in K2B Audit triggers found.");
            }
            TALTALINOutput.EndSection();
        }

        /// <summary>
        /// Checks whether an audited attribute was removed, renamed or changed its data type.
        /// </summary>
        /// <param name="prodAtts">List of attributes in production</param>
        /// <param name="designAtts">List of attributes in design</param>
        /// <returns>true if names or types changed in at least one attribute</returns>
        private static bool NamesOrTypesChanged(TALTALINAuditHelpers.AuditAttributeCollection prodAtts, TALTALINAuditHelpers.AuditAttributeCollection designAtts)
        {
            // Walks only production attributes; attributes present only in design are left to the
            // earlier set comparison.
            foreach (var prodAtt in prodAtts)
            {
                TALTALINAuditHelpers.AuditAttribute designAtt;

                // Attributes are paired by Id so a renamed attribute is still paired with its
                // production version.
                designAtt = designAtts.FirstOrDefault(x => x.Attribute.Id == prodAtt.Attribute.Id);
                // Any one of missing in design, a case-insensitive name difference or a different
                // type string stops the walk with true. Example: Amount typed N(10.2) in
                // production and N(12.2) in design returns true.
                if (designAtt == null || String.Compare(prodAtt.Attribute.Name, designAtt.Attribute.Name, true) != 0 || LanviRa.Utils.FieldDefinition.TypeToString(prodAtt.Attribute) != LanviRa.Utils.FieldDefinition.TypeToString(designAtt.Attribute))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Extracts the name of the two models that are being analyzed
        /// </summary>
        /// <param name="designModel">model in design</param>
        /// <param name="prodModel">model being compared with the design model</param>
        /// <param name="designModelName">name of the model in design</param>
        /// <param name="prodModelName">name of the model being compared with the model in design</param>
        public static void GetAnalyzedModelsNames(KBModel designModel, KBModel prodModel, out string designModelName, out string prodModelName)
        {
            // Design-type models are reported by their KB version name, others by their own name;
            // each model is handled independently.
            if (prodModel.Type == ModelType.Design)
            {
                prodModelName = prodModel.KBVersion.Name;
            }
            else
            {
                prodModelName = prodModel.Name;
            }

            if (designModel.Type == ModelType.Design)
            {
                designModelName = designModel.KBVersion.Name;
            }
            else
            {
                designModelName = designModel.Name;
            }
        }

        /// <summary>
        /// Generates a script file with the trigger changes
        /// </summary>
        private static bool UpdateReorganizationScript(KBModel model, AuditDBMS currentPlatform, Jalnora.TALTALINAudit.Entities.Settings settings, Data changes,
            string[] comments)
        {
            // An empty change list writes no file and returns false.
            bool doAudit = false;
            if (changes.Count > 0)
            {
                try
                {
                    // Fixed file name in the target module's scripts directory; each run replaces
                    // the previous content.
                    var reorgSct =
                        Path.Combine(
                            BasicObjects.GetScriptsFileFullDirectory(changes.TargetModule),
                            "K2BAuditReorganization.sql");
                    TALTALINOutput.Message("Generating " + reorgSct + " ...");
                    StreamWriter writer = new StreamWriter(reorgSct);
                    // Every statement goes through the platform's Comment and DelimitBatch, so the
                    // script follows the audit DBMS syntax.
                    writer.WriteLine(currentPlatform.Comment(Constants.GeneratedByComment));
                    foreach (string comment in comments)
                    {
                        writer.WriteLine(currentPlatform.Comment(comment));
                    }
                    // Mirrors the procedure generator's dispatch, but writes plain statements and
                    // omits the metadata procedure calls.
                    foreach (var change in changes.Items)
                    {
                        if (change is TableStartedToBeAudited)
                        {
                            var ch = (TableStartedToBeAudited) change;
                            foreach (Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode in Enum.GetValues(typeof(Constants.AUDIT_PROC_DBMS_OPERATION_VALUES)))
                            {
                                AddTrigger(writer, ch.Transaction, ch.Table, currentPlatform, mode);
                            }

                        }
                        else if (change is TableNoLongerAudited)
                        {
                            var ch = (TableNoLongerAudited) change;
                            foreach (Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode in Enum.GetValues(typeof(Constants.AUDIT_PROC_DBMS_OPERATION_VALUES)))
                            {
                                RemoveTrigger(writer, ch.Table, currentPlatform, mode);
                            }
                        }
                        else if (change is AttributesAddedOrRemovedFromAudit)
                        {
                            var ch = (AttributesAddedOrRemovedFromAudit) change;
                            // Drop before create for each mode: the old triggers are named from
                            // the production table and the new ones from the design table, so each
                            // trigger is dropped before it is created again.
                            foreach (Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode in Enum.GetValues(typeof(Constants.AUDIT_PROC_DBMS_OPERATION_VALUES)))
                            {
                                RemoveTrigger(writer, ch.ProdTable, currentPlatform,
                                    mode);
                                AddTrigger(writer, ch.DesignTransaction, ch.DesignTable, currentPlatform,
                                    mode);
                            }
                        }
                        else if (change is TableRenamed)
                        {
                            var ch = (TableRenamed) change;
                            foreach (Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode in Enum.GetValues(typeof(Constants.AUDIT_PROC_DBMS_OPERATION_VALUES)))
                            {
                                RemoveTrigger(writer, ch.ProdTable, currentPlatform,
                                    mode);
                                AddTrigger(writer, ch.DesignTransaction, ch.DesignTable, currentPlatform,
                                    mode);
                            }
                        }
                        else if (change is AuditModeEnabled)
                        {
                            var ch = (AuditModeEnabled)change;
                            AddTrigger(writer, ch.Transaction, ch.Table, currentPlatform, ch.Mode);
                        }
                        else if (change is AuditModeDisabled)
                        {
                            var ch = (AuditModeDisabled)change;
                            RemoveTrigger(writer, ch.Table, currentPlatform,
                                ch.Mode);
                        }
                        else if (change is AuditConditionChanged)
                        {
                            var ch = (AuditConditionChanged)change;
                            RemoveTrigger(writer, ch.Table, currentPlatform,ch.Mode);
                            AddTrigger(writer, ch.Transaction, ch.Table, currentPlatform, ch.Mode);
                        }
                        else
                        {
                            // Thrown for an unhandled Change type; the catch below logs it and the
                            // method returns false.
                            throw new ArgumentOutOfRangeException("Unknown K2B Audit impact analysis change type: " + change.GetType().Name);
                        }
                    }
                    // Closed only after every change is written; doAudit turns true only then.
                    writer.Close();
                    doAudit = true;
                }
                catch (Exception ex)
                {
                    // Any failure, including file access, is logged instead of thrown, so
                    // GenerateChanges can still run the remaining steps.
                    TALTALINOutput.Error(ex);
                }
            }

            return doAudit;
        }

        /// <summary>
        /// Updates the audit reorganization procedure
        /// </summary>
        private bool UpdateReorganizationProcedure(AuditDBMS currentPlatform, Jalnora.TALTALINAudit.Entities.Settings settings, 
            Data changes, string[] comments)
        {
            bool doAudit;
            Procedure reorgProc;
            HashSet<Transaction> wasParametrized;

            // Tracks transactions already passed to CreateAuditTriggers.ForTransaction so several
            // changes on one transaction generate its trigger objects once.
            wasParametrized = new HashSet<Transaction>();
            reorgProc = KBObjectUtils.Get<Procedure>(GenerateToModel, changes.ReorganizationProcedure, null);
            // These properties are set on the procedure even when there are no changes; they are
            // only saved by the Save call further down.
            LanviRa.Utils.PropertiesDefinition.MainObjectProperty.Instance.SetValue(reorgProc, true);
            LanviRa.Utils.PropertiesDefinition.CallProtocolProperty.Instance.SetValue(reorgProc, Jalnora.Genexus.Common.Properties.PRC.CallProtocol_Enum.INTERNAL);
            doAudit = false;
            if (changes.Count > 0)
            {
                TALTALINOutput.Message("Generating " + changes.ReorganizationProcedure.QualifiedNameStr + " ...");
                try
                {
                    Source reorgSource;
                    int rowsWritten;
                    int count;

                    // Both variables are declared before any generated line refers to them.
                    DatastoreDbmsVar.AddTo(reorgProc);
                    SqlCmdVar.AddTo(reorgProc);

                    reorgSource = new Source();
                    reorgSource.Comment(Constants.GeneratedByWithTimestampComment);
                    foreach (string comment in comments)
                    {
                        reorgSource.Comment(comment);
                    }

                    // The first generated statement resolves the datastore DBMS once; every later
                    // ExecuteSQL call passes it.
                    reorgSource.AssignVariable(DatastoreDbmsVar, string.Format("{0}({1}())", DatastoreDbmsProc.QualifiedName, LanviRa.Utils.CommonObjects.TALTALINAuditDatastoreNameProcedure.QualifiedName));

                    // The changes are split in subroutines to avoid one big block of code
                    count = 0;
                    // rowsWritten counts changes since the last split; count numbers the
                    // subroutines.
                    rowsWritten = 0;
                    foreach (var change in changes.Items)
                    {
                        if (change is TableStartedToBeAudited)
                        {
                            var ch = (TableStartedToBeAudited) change;
                            // New tables get the metadata procedure call plus a create statement
                            // for every mode, with no drops before them.
                            AddTriggers(GenerateToModel, reorgSource, ch.Transaction, ch.Table, changes.TargetModule,
                                settings, currentPlatform);
                            // The HashSet Contains and Add pair runs ForTransaction only the first
                            // time a transaction appears.
                            if (!wasParametrized.Contains(ch.Transaction))
                            {
                                wasParametrized.Add(ch.Transaction);
                                CreateAuditTriggers.ForTransaction(GenerateToModel, ch.Transaction, Context.AuditDBMS, changes.TargetModule);
                            }
                        }
                        else if (change is TableNoLongerAudited)
                        {
                            var ch = (TableNoLongerAudited) change;
                            foreach (Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode in Enum.GetValues(
                                typeof(Constants.AUDIT_PROC_DBMS_OPERATION_VALUES)))
                            {
                                this.RemoveTrigger(reorgSource, ch.Table, currentPlatform, mode);
                            }
                        }
                        else if (change is AttributesAddedOrRemovedFromAudit)
                        {
                            var ch = (AttributesAddedOrRemovedFromAudit) change;
                            foreach (Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode in Enum.GetValues(
                                typeof(Constants.AUDIT_PROC_DBMS_OPERATION_VALUES)))
                            {
                                // The old triggers are dropped by production table name, then the
                                // design table is recreated with its metadata call.
                                this.RemoveTrigger(reorgSource, ch.ProdTable, currentPlatform, mode);
                            }

                            AddTriggers(GenerateToModel, reorgSource, ch.DesignTransaction,
                                ch.DesignTable, changes.TargetModule, settings, currentPlatform);
                            if (!wasParametrized.Contains(ch.DesignTransaction))
                            {
                                wasParametrized.Add(ch.DesignTransaction);
                                CreateAuditTriggers.ForTransaction(GenerateToModel, ch.DesignTransaction, Context.AuditDBMS, changes.TargetModule);
                            }
                        }
                        else if (change is TableRenamed)
                        {
                            var ch = (TableRenamed) change;
                            foreach (Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode in Enum.GetValues(
                                typeof(Constants.AUDIT_PROC_DBMS_OPERATION_VALUES)))
                            {
                                this.RemoveTrigger(reorgSource, ch.ProdTable, currentPlatform, mode);
                            }

                            AddTriggers(GenerateToModel, reorgSource, ch.DesignTransaction,
                                ch.DesignTable, changes.TargetModule, settings, currentPlatform);
                            if (!wasParametrized.Contains(ch.DesignTransaction))
                            {
                                wasParametrized.Add(ch.DesignTransaction);
                                CreateAuditTriggers.ForTransaction(GenerateToModel, ch.DesignTransaction, Context.AuditDBMS, changes.TargetModule);
                            }
                        }
                        else if (change is AuditModeEnabled)
                        {
                            var ch = (AuditModeEnabled) change;
                            this.AddTrigger(reorgSource, ch.Transaction, ch.Table, currentPlatform, ch.Mode);
                        }
                        else if (change is AuditModeDisabled)
                        {
                            var ch = (AuditModeDisabled) change;
                            this.RemoveTrigger(reorgSource, ch.Table, currentPlatform, ch.Mode);
                        }
                        else if (change is AuditConditionChanged)
                        {
                            var ch = (AuditConditionChanged) change;
                            this.RemoveTrigger(reorgSource, ch.Table, currentPlatform, ch.Mode);
                            this.AddTrigger(reorgSource, ch.Transaction, ch.Table, currentPlatform, ch.Mode);
                        }
                        else
                        {
                            throw new ArgumentOutOfRangeException("Unknown K2B Audit impact analysis change type: " +
                                                                  change.GetType().Name);
                        }

                        // The split happens after the 31st change, since the test is greater than
                        // 30. Example with 70 changes: changes 1 to 31 stay inline followed by do
                        // Sub1 and commit; Sub1 holds 32 to 62 and ends with do Sub2, commit and
                        // its EndSub; Sub2 holds 63 to 70.
                        rowsWritten++;
                        if (rowsWritten > GenerateSubEveryXChanges)
                        {
                            rowsWritten = 0;
                            count++;

                            reorgSource.DoSub(string.Format("Sub{0}", count));
                            reorgSource.Commit();

                            // Each new DoSub is written inside the still-open previous subroutine,
                            // so subroutines call each other in a chain; the previous one is
                            // closed only after that call.
                            if (count > 1)
                            {
                                // End the previous subroutine
                                reorgSource.EndSub();
                            }

                            reorgSource.Sub(string.Format("Sub{0}", count));
                        }
                    }

                    // When subroutines were used the last one is still open; otherwise the whole
                    // inline block gets a single commit.
                    if (count > 0)
                    {
                        // End the last subroutine left open
                        reorgSource.EndSub();
                    }
                    else
                    {
                        reorgSource.Commit();
                    }

                    // Replaces the entire procedure source; content from any earlier generation is
                    // not kept.
                    reorgProc.ProcedurePart.Source = reorgSource.Content;
                    reorgProc.Save();
                    doAudit = true;
                }
                catch (Exception ex)
                {
                    // Failures are logged and leave doAudit false, so GenerateChanges reports
                    // false.
                    TALTALINOutput.Error(ex);
                }
            }

            return doAudit;
        }

        /// <summary>
        /// Updates the metadata reorganization procedure, calling the table metadata procedures of the affected tables.
        /// </summary>
        private static bool UpdateReorganizeMetadataProcedure(KBModel model, Jalnora.TALTALINAudit.Entities.Settings settings, Data changes, string[] comments)
        {
            bool doAudit;
            Procedure proc;

            // Like the reorganization procedure, these properties are set before the change count
            // is checked.
            proc = KBObjectUtils.Get<Procedure>(model, changes.ReorganizeMetadataProc, null);
            LanviRa.Utils.PropertiesDefinition.MainObjectProperty.Instance.SetValue(proc, true);
            LanviRa.Utils.PropertiesDefinition.CallProtocolProperty.Instance.SetValue(proc, Jalnora.Genexus.Common.Properties.PRC.CallProtocol_Enum.INTERNAL);
            doAudit = false;
            // No changes means no regeneration and a false result.
            if (changes.Count > 0)
            {
                TALTALINOutput.Message("Generating " + proc.QualifiedNameString + " ...");
                try
                {
                    Source metadataSource;

                    metadataSource = new Source();
                    metadataSource.Comment(Constants.GeneratedByWithTimestampComment);
                    foreach (string comment in comments)
                    {
                        metadataSource.Comment(comment);
                    }

                    foreach (var change in changes.Items)
                    {
                        if (change is TableStartedToBeAudited)
                        {
                            var ch = (TableStartedToBeAudited)change;
                            // The metadata procedure name is qualified by the target module, or by
                            // the transaction when no module is set; the cast gives both ??
                            // operands a common type.
                            metadataSource.Call(KBObjectUtils.GetQualifiedObjectName(TableMetadataProcedureNameProperty.Instance.GetValue(settings, ch.Table), (KBObject)changes.TargetModule ?? ch.Transaction));
                        }
                        else if (change is TableNoLongerAudited)
                        {
                            var ch = (TableNoLongerAudited)change;
                            // Only a comment is written, so audit metadata of removed tables
                            // remains in the database.
                            metadataSource.Comment("Table " + ch.Table.QualifiedNameString + " removed. Metadata NOT removed as it may be needed by existing audit records.");
                        }
                        else if (change is AttributesAddedOrRemovedFromAudit)
                        {
                            var ch = (AttributesAddedOrRemovedFromAudit)change;
                            metadataSource.Call(KBObjectUtils.GetQualifiedObjectName(TableMetadataProcedureNameProperty.Instance.GetValue(settings, ch.DesignTable), (KBObject)changes.TargetModule ?? ch.DesignTransaction));
                        }
                        else if (change is TableRenamed)
                        {
                            var ch = (TableRenamed)change;
                            // The old name keeps its metadata and the new design table gets a
                            // fresh metadata call.
                            metadataSource.Comment("Table " + ch.ProdTable.QualifiedNameString + " reamed to " + ch.DesignTable.QualifiedNameString + ". Metadata NOT removed as it may be needed by existing audit records.");
                            metadataSource.Call(KBObjectUtils.GetQualifiedObjectName(TableMetadataProcedureNameProperty.Instance.GetValue(settings, ch.DesignTable), (KBObject)changes.TargetModule ?? ch.DesignTransaction));
                        }
                        else if (change is AuditModeEnabled)
                        {
                            // Nothing to do. Table structure remains the same
                        }
                        else if (change is AuditModeDisabled)
                        {
                            // Nothing to do. Table structure remains the same
                        }
                        else if (change is AuditConditionChanged)
                        {
                            // Nothing to do. Table structure remains the same
                        }
                        else
                        {
                            throw new ArgumentOutOfRangeException("Unknown K2B Audit impact analysis change type: " + change.GetType().Name);
                        }
                    }

                    // Overwrites the whole source with this run's calls.
                    proc.ProcedurePart.Source = metadataSource.Content;
                    proc.Save();
                    doAudit = true;
                }
                catch (Exception ex)
                {
                    TALTALINOutput.Error(ex);
                }
            }

            return doAudit;
        }

        /// <summary>
        /// Removes the trigger sources for tables that are no longer audited or were renamed.
        /// </summary>
        /// <param name="model">KB which changed</param>
        /// <param name="changes">Object with the changes to be performed</param>
        /// <param name="currentPlatform">DBMS from audit point of view</param>
        /// <param name="settings">audit settings</param>
        private static void RemoveSourcesNoLongerNeeded(KBModel model, Data changes, AuditDBMS currentPlatform,
            Jalnora.TALTALINAudit.Entities.Settings settings)
        {
            // Only removal and rename changes have stale trigger sources; all other change types
            // are ignored here.
            foreach (var change in changes.Items)
            {
                TableNoLongerAudited tableDeletedFromAudited;
                TableRenamed renamedTable;
                    
                // The as-casts return null for other types, so each branch runs only for its own
                // change class.
                if ((tableDeletedFromAudited = change as TableNoLongerAudited) != null)
                {
                    TALTALINOutput.Message(string.Format("Removing triggers sources for table {0}.", tableDeletedFromAudited.Table.QualifiedName));
                    ReorganizeAudit.RemoveTableTriggersSources(model, tableDeletedFromAudited.Table, tableDeletedFromAudited.Transaction, changes.TargetModule, currentPlatform, settings);
                }
                else if ((renamedTable = change as TableRenamed) != null)
                {
                    TALTALINOutput.Message(string.Format("Removing triggers sources for table {0}.", renamedTable.ProdTable.QualifiedName));
                    ReorganizeAudit.RemoveTableTriggersSources(model, renamedTable.ProdTable, renamedTable.ProdTransaction, changes.TargetModule, currentPlatform, settings);
                }
            }
        }

        /// <summary>
        /// Adds the code to drop a trigger in the reorg procedure
        /// </summary>
        private void RemoveTrigger(Source reorgSource, Table table, AuditDBMS currentPlatform, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode)
        {
            string qualifiedName;
            string dropTrigger;
            
            // Trigger names come from the table and mode, so the drop is written to the variable
            // and run through ExecuteSQL at run time instead of being executed now.
            qualifiedName = currentPlatform.TriggerQualifiedName(table, mode);
            dropTrigger = currentPlatform.DropTriggerStatement(qualifiedName, table);
            // The statement may span lines, hence the newline-aware assignment to the SqlCmd
            // buffer.
            reorgSource.AssignStringWithNewlinesToVariable(SqlCmdVar, dropTrigger);
            reorgSource.Call(LanviRa.Utils.CommonObjects.ExecuteSQL, new string[] { DatastoreDbmsVar.Name, SqlCmdVar.Name });
        }
        
        /// <summary>
        /// Writes the statement that creates a trigger to a script file
        /// </summary>
        private static void AddTrigger(StreamWriter reorgFile, Transaction trn, Table table, AuditDBMS currentPlatform, 
            Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode)
        {
            string qualifiedName;
            TALTALINAuditHelpers.AuditAttributeCollection auditableAttributes;
            string createTrigger;
            
            // Conditions and column list are rebuilt from the given transaction, so the trigger
            // reflects that model's audit settings.
            qualifiedName = currentPlatform.TriggerQualifiedName(table, mode);
            auditableAttributes = TALTALINAuditHelpers.GetAuditableAttributes(trn, table);
            createTrigger = currentPlatform.CreateTriggerStatement(qualifiedName, trn, table, mode, currentPlatform.GetConditions(trn, mode, auditableAttributes), auditableAttributes);
            reorgFile.WriteLine(createTrigger);
            // Terminates the batch in the platform's syntax so each trigger statement runs on its
            // own.
            currentPlatform.DelimitBatch(reorgFile);
        }
        
        /// <summary>
        /// Writes the statement that drops a trigger to a script file
        /// </summary>
        private static void RemoveTrigger(StreamWriter reorgFile, Table table, AuditDBMS currentPlatform, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode)
        {
            string qualifiedName;
            string dropTrigger;
            
            qualifiedName = currentPlatform.TriggerQualifiedName(table, mode);
            dropTrigger = currentPlatform.DropTriggerStatement(qualifiedName, table);
            reorgFile.WriteLine(dropTrigger);
            currentPlatform.DelimitBatch(reorgFile);
        }

        /// <summary>
        /// Adds the call to the table metadata procedure and the code for all the triggers of a table
        /// </summary>
        private void AddTriggers(KBModel model, Source reorgSource, Transaction trn, Table table, Module module, 
            Jalnora.TALTALINAudit.Entities.Settings settings, AuditDBMS currentPlatform)
        {
            KBObject parent;

            // Qualifies the metadata procedure by the module when one is set, otherwise by the
            // transaction, matching the metadata procedure generator.
            parent = module;
            if (module == null)
            {
                parent = trn;
            }
            // The metadata procedure call is emitted before any trigger for the table is created.
            reorgSource.Call(KBObjectUtils.GetQualifiedObjectName(TableMetadataProcedureNameProperty.Instance.GetValue(settings, table), parent));
            // Creates all modes, including modes the transaction may have disabled; AddTrigger
            // does not check whether a mode is enabled.
            foreach (Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode in Enum.GetValues(typeof(Constants.AUDIT_PROC_DBMS_OPERATION_VALUES)))
            {
                this.AddTrigger(reorgSource, trn, table, currentPlatform, mode);
            }
        }
        
        /// <summary>
        /// Adds the code for a trigger in the code source to be put in the reorg procedure.
        /// </summary>
        private void AddTrigger(Source reorgSource, Transaction trn, Table table, AuditDBMS currentPlatform,
            Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode)
        {
            String qualifiedName;
            TALTALINAuditHelpers.AuditAttributeCollection auditableAttributes;
            String createTrigger;

            // Same derivation as the script overload, but the statement is emitted as generated
            // code that runs later through ExecuteSQL.
            qualifiedName = currentPlatform.TriggerQualifiedName(table, mode);
            auditableAttributes = TALTALINAuditHelpers.GetAuditableAttributes(trn, table);
            createTrigger = currentPlatform.CreateTriggerStatement(qualifiedName, trn, table, mode, currentPlatform.GetConditions(trn, mode, auditableAttributes), auditableAttributes);
            reorgSource.AssignStringWithNewlinesToVariable(SqlCmdVar, createTrigger);
            reorgSource.Call(LanviRa.Utils.CommonObjects.ExecuteSQL, new string[] { DatastoreDbmsVar.Name, SqlCmdVar.Name });
        }

        /// <summary>
        /// Per-model cache of the build state, stored under a fixed cache key.
        /// </summary>
        private class ImpactAnalysisState : CacheByModel<BuildState>
        {
            public static readonly ImpactAnalysisState Instance = new ImpactAnalysisState();

            public override string CacheKey
            {
                get
                {
                    return "K2BAuditImpactAnalysisState";
                }
            }

            /// <summary>
            /// Models with no cached entry start at None, so Generate is allowed to run.
            /// </summary>
            public override BuildState Create(KBModel model)
            {
                return BuildState.None;
            }
        }

        /// <summary>
        /// Change list produced by AnalyzeChanges plus the generation options the caller fills in
        /// afterwards.
        /// </summary>
        private class Data
        {
            private List<Change> m_items;
            public bool RebuildEnabled;
            public ObjectDefinition ReorganizationProcedure;
            public ObjectDefinition ReorganizeMetadataProc;
            public Module TargetModule;

            public Data()
            {
                m_items = new List<Change>();
                // Rebuild is allowed by default; Task overrides it with the caller's value.
                RebuildEnabled = true;
            }

            public IEnumerable<Change> Items
            {
                get
                {
                    return m_items;
                }
            }

            public int Count
            {
                get
                {
                    return m_items.Count;
                }
            }

            /// <summary>
            /// Only way to add changes, so the two summary flags always reflect every item added.
            /// </summary>
            public void Add(Change change)
            {
                m_items.Add(change);
                // Flags only ever turn on: one change needing a rebuild or a database
                // reorganization sets the flag for the whole list.
                RebuildRequired = RebuildRequired || change.RebuildRequired;
                DatabaseReorganizationRequired = DatabaseReorganizationRequired || change.RequiresDatabaseReorganization;
            }

            /// <summary>
            /// Any change, even a single mode change, requires the audit reorganization.
            /// </summary>
            public bool AuditReorganizationRequired
            {
                get
                {
                    return Count > 0;
                }
            }

            /// <summary>
            /// Set by TableRenamed and AttributeNameOrDatatypeChanged; Task refuses to run the
            /// generated code while it is true.
            /// </summary>
            public bool DatabaseReorganizationRequired { get; private set; }

            public bool RebuildRequired { get; private set; }

            /// <summary>
            /// Both conditions are needed. Example: a TableStartedToBeAudited with RebuildEnabled
            /// false gives GenerateRebuild false.
            /// </summary>
            public bool GenerateRebuild
            {
                get
                {
                    return RebuildRequired && RebuildEnabled;
                }
            }
        }

        /// <summary>
        /// Base of every detected difference; by default a change needs the rebuild objects
        /// regenerated but no database reorganization.
        /// </summary>
        public class Change
        {
            public virtual bool RebuildRequired
            {
                get
                {
                    return true;
                }
            }

            public virtual bool RequiresDatabaseReorganization
            {
                get
                {
                    return false;
                }
            }
        }

        public partial class TableNoLongerAudited : Change
        {
            public readonly Transaction Transaction;
            public readonly Table Table;

            /// <summary>
            /// Uses the base flags: regenerates rebuild objects, no database reorganization.
            /// </summary>
            public TableNoLongerAudited(Transaction transaction, Table table)
            {
                Transaction = transaction;
                Table = table;
            }
        }

        public partial class TableStartedToBeAudited : Change
        {
            public readonly Transaction Transaction;
            public readonly Table Table;

            /// <summary>
            /// Uses the base flags, so a newly audited table also regenerates the rebuild objects.
            /// </summary>
            public TableStartedToBeAudited(Transaction transaction, Table table)
            {
                Transaction = transaction;
                Table = table;
            }
        }

        public partial class AuditModeEnabled : Change
        {
            public readonly Transaction Transaction;
            public readonly Table Table;
            public readonly Constants.AUDIT_PROC_DBMS_OPERATION_VALUES Mode;

            public AuditModeEnabled(Transaction transaction, Table table, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode)
            {
                Transaction = transaction;
                Table = table;
                Mode = mode;
            }

            /// <summary>
            /// Mode changes only touch one trigger, so rebuild objects are left as they are; the
            /// same holds for AuditModeDisabled and AuditConditionChanged below.
            /// </summary>
            public override bool RebuildRequired
            {
                get
                {
                    return false;
                }
            }
        }

        public partial class AuditModeDisabled : Change
        {
            public readonly Transaction Transaction;
            public readonly Table Table;
            public readonly Constants.AUDIT_PROC_DBMS_OPERATION_VALUES Mode;

            public AuditModeDisabled(Transaction transaction, Table table, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode)
            {
                Transaction = transaction;
                Table = table;
                Mode = mode;
            }

            public override bool RebuildRequired
            {
                get
                {
                    return false;
                }
            }
        }

        public partial class AuditConditionChanged : Change
        {
            public readonly Transaction Transaction;
            public readonly Table Table;
            public readonly Constants.AUDIT_PROC_DBMS_OPERATION_VALUES Mode;

            public AuditConditionChanged(Transaction transaction, Table table, Constants.AUDIT_PROC_DBMS_OPERATION_VALUES mode)
            {
                Transaction = transaction;
                Table = table;
                Mode = mode;
            }

            public override bool RebuildRequired
            {
                get
                {
                    return false;
                }
            }
        }

        public partial class AttributesAddedOrRemovedFromAudit : Change
        {
            public readonly Transaction ProdTransaction;
            public readonly Table ProdTable;
            public readonly Transaction DesignTransaction;
            public readonly Table DesignTable;

            /// <summary>
            /// Sets the compared transactions and tables without a message; the public
            /// constructors of this class and of AttributeNameOrDatatypeChanged report the change.
            /// </summary>
            protected AttributesAddedOrRemovedFromAudit(int silent, Transaction prodTransaction, Table prodTable, Transaction designTransaction, Table designTable)
            {
                ProdTransaction = prodTransaction;
                ProdTable = prodTable;
                DesignTransaction = designTransaction;
                DesignTable = designTable;
            }

            public override bool RebuildRequired
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// Public form that also reports the change in the output window; RebuildRequired is
            /// false for this class and its subclass.
            /// </summary>
            public AttributesAddedOrRemovedFromAudit(Transaction prodTransaction, Table prodTable, Transaction designTransaction, Table designTable)
                : this(0, prodTransaction, prodTable, designTransaction, designTable)
            {
                TALTALINOutput.Message("Attributes added or removed from audit in transaction " + DesignTransaction.QualifiedNameString + " table " + designTable.Name + ".");
            }
        }

        /// <summary>
        /// Inherits the fields and RebuildRequired false; because it derives from
        /// AttributesAddedOrRemovedFromAudit, every is-test for that class in the generators also
        /// matches it.
        /// </summary>
        public class AttributeNameOrDatatypeChanged : AttributesAddedOrRemovedFromAudit
        {
            public override bool RequiresDatabaseReorganization
            {
                get
                {
                    return true;
                }
            }

            public AttributeNameOrDatatypeChanged(Transaction prodTransaction, Table prodTable, Transaction designTransaction, Table designTable)
                : base(0, prodTransaction, prodTable, designTransaction, designTable)
            {
                TALTALINOutput.Message("At least one attribute was renamed or its data type changed in transaction " + DesignTransaction.QualifiedNameString + " table " + designTable.Name + ".");
            }
        }

        public partial class TableRenamed : Change
        {
            public readonly Transaction ProdTransaction;
            public readonly Table ProdTable;
            public readonly Transaction DesignTransaction;
            public readonly Table DesignTable;

            /// <summary>
            /// Sets both flags to true: rebuild objects are regenerated and Task will not run the
            /// code until the database has been reorganized.
            /// </summary>
            public TableRenamed(Transaction prodTransaction, Table prodTable, Transaction designTransaction, Table designTable)
            {
                ProdTransaction = prodTransaction;
                ProdTable = prodTable;
                DesignTransaction = designTransaction;
                DesignTable = designTable;
            }

            public override bool RebuildRequired
            {
                get
                {
                    return true;
                }
            }

            public override bool RequiresDatabaseReorganization
            {
                get
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Lifecycle per model: None, then one Generated state set by Generate, then Running set
        /// just before building and running, then back to None through Reset.
        /// </summary>
        private enum BuildState
        {
            None,
            GeneratedByBuild,
            GeneratedByImpact,
            GeneratedByCreate,
            Running,
        }

        /// <summary>
        /// Event passed to Generate and ResetState; AfterImpact and AfterCreate map to their own
        /// Generated states and the other events map to GeneratedByBuild.
        /// </summary>
        public enum CallingEvent
        {
            BeforeBuild,
            BeforeImpact,
            AfterBuild,
            AfterImpact,
            AfterCreate,
        }
    }
}
