/*
 * Generates the audit support objects of a knowledge base model: helper procedures, the
 * create-triggers and drop-triggers SQL scripts, and the audit metadata procedure. It also deletes
 * the trigger sources of tables that no audited transaction uses. Transactions are split into
 * audited and not audited by HasAuditProperty, and tables are reached through each transaction's
 * structure levels. Do is the entry point: it makes the model current in LanviRa.Utils.Context,
 * because several enumerations here read that current model rather than a parameter. It then calls
 * Generate, which runs the steps in a fixed order with cancellation checks, and finally either
 * builds and runs the create-triggers procedure or tells the user to run it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalnora.TALTALINAudit.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Location;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Utils;
using Settings = Jalnora.TALTALINAudit.Entities.Settings;

namespace Jalnora.TALTALIN.Packages.Audit {
    public class ReorganizeAudit : Threading
    {
        #region Audited, not-audited Transactions & Tables
        /// <summary>
        /// Shared by every call of GenerateGetAllAuditedTables as the OUT parameter of the
        /// generated procedure. The static constructor marks it as a collection before any use, so
        /// it is added to procedures as a collection of 40-character values.
        /// </summary>
        static VariableDefinition tblCollectionVariable = new VariableDefinition("AuditedTables", FieldDefinition.DataTypes.Character, 40);
        static ReorganizeAudit()
        {
            tblCollectionVariable.IsCollection = true;
        }

        /// <summary>
        /// Transactions with Audit enabled.
        /// </summary>
        public static IEnumerable<Transaction> AuditedTransactions
        {
            // Reads the model current in LanviRa.Utils.Context, so Do must call ChangeCurrentModel
            // first for this to match the model being generated.
            get { return GetAuditedTransactions(LanviRa.Utils.Context.Model); }
        }

        public static IEnumerable<Transaction> GetAuditedTransactions(KBModel model)
        {
            // Deferred LINQ query: the model is scanned again each time the result is enumerated,
            // not when this method returns.
            return from x
                    in Transaction.GetAll(model)
                   where HasAuditProperty.Instance.GetValue(x)
                   select x;
        }

        /// <summary>
        /// Transactions with Audit not set.
        /// </summary>
        public static IEnumerable<Transaction> NotAuditedTransactions
        {
            get
            {
                // Iterator: nothing is read until enumeration, and each enumeration reads the
                // current context model again.
                foreach (Transaction t in Transaction.GetAll(LanviRa.Utils.Context.Model))
                {
                    if (!HasAuditProperty.Instance.GetValue(t))
                        yield return t;
                }
            }
        }

        /// <summary>
        /// Tables with Audit enabled
        /// </summary>
        public static IEnumerable<Table> AuditedTables
        {
            get 
            { 
                // Yields one table per structure level. A table reached from two audited
                // transactions, or from two levels, is yielded each time, so consumers can see
                // duplicates.
                foreach (Transaction t in AuditedTransactions)
                {
                    foreach (TransactionLevel l in t.Structure.GetLevels())
                    {
                        yield return l.AssociatedTable;
                    }
                }
            }
        }

        public static IEnumerable<Table> GetAuditedTables(KBModel model) 
        {
            // Same walk as AuditedTables, but over the given model instead of the current context
            // model, with the same possible duplicates.
            foreach (Transaction t in GetAuditedTransactions(model))
            {
                foreach (TransactionLevel l in t.Structure.GetLevels())
                {
                    yield return l.AssociatedTable;
                }
            }
        }

        /// <summary>
        /// [transaction, Table not in the transaction]
        /// </summary>
        public static IEnumerable<(Transaction, Table)> NotAuditedTables
        {
            get
            {
                // Pairs each not-audited transaction with those of its tables that no audited
                // transaction uses. A table shared by two not-audited transactions appears once
                // per transaction, each time with a different transaction.
                foreach (Transaction t in NotAuditedTransactions)
                {
                    foreach (Table tbl in GetNotAuditedTables(t))
                    {
                        yield return (t, tbl);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the list of tables in the transaction with not audit
        /// </summary>
        /// <param name="trn"></param>
        /// <returns></returns>
        public static IEnumerable<Table> GetNotAuditedTables(Transaction trn)
        {
            // A table counts as audited when any transaction associated with it has the audit
            // property, even if trn itself does not. Example: trn has levels on tables T1 and T2,
            // and T1 also belongs to an audited transaction, so only T2 is yielded. A table with
            // no associated transactions is yielded.
            foreach (TransactionLevel l in trn.Structure.GetLevels())
            {
                Table tbl = l.AssociatedTable;
                bool esAuditada = false;
                foreach (Transaction t in tbl.AssociatedTransactions)
                {
                    if (HasAuditProperty.Instance.GetValue(t))
                    {
                        esAuditada = true;
                        break;
                    }
                }
                if (!esAuditada)
                    yield return tbl;
            }
        }
        #endregion
        
        public override bool Task(params object[] parameters)
        {
            // parameters must hold a KBModel at index 0. An empty array throws
            // IndexOutOfRangeException, and another type throws InvalidCastException before any
            // work starts.
            return Do((KBModel)parameters[0], this);
        }
        
        /// <summary>
        /// Creates TALTALINAudit objects in a knowledgebase.
        /// </summary>
        public static bool Generate(KBModel model, string outputWindow, Threading thread = null)
        {
            // Local helper for every early exit: it marks the output as failed and returns the
            // result of closing the output section.
            bool Cancel()
            {
                TALTALINOutput.Success = false;
                return TALTALINOutput.EndSection();
            }

            // Nothing is generated for a model that Setup.AuditedKB rejects.
            if (!Setup.AuditedKB(model))
                return Cancel();

            AuditDBMS currentPlatform = Context.AuditDBMS;
            Settings settings = Settings.Instance;

            TALTALINOutput.StartSection("TALTALIN Audit create triggers", outputWindow);

            // Each later step runs only if no cancellation was requested after the previous one.
            // The datastore and scheme name procedures have no check between them, and a null
            // thread disables every check.
            GenerateGetFileContent();
            if (thread != null && thread.CancelRequested)
                return Cancel();

            GenerateTALTALINAuditDatastoreName(model);
            GenerateTALTALINAuditSchemeName(model);

            // Writes the create-triggers script and refreshes the metadata procedure together. It
            // can also stop early on its own cancellation check, and the check right after it then
            // returns through Cancel.
            GenerateForAllAudited(model, currentPlatform, thread);
            if (thread != null && thread.CancelRequested)
                return Cancel();

            // The returned flag is not checked here. A validation failure is reported inside the
            // method, and generation continues with the drop script.
            GenerateGetAllAuditedTables(model);
            if (thread != null && thread.CancelRequested)
                return Cancel();

            GenerateDropAllTriggersScript();
            if (thread != null && thread.CancelRequested)
                return Cancel();

            TALTALINOutput.Message("Cleaning up ...");
            // Runs last, after the audited objects are written. It deletes sources only for tables
            // that no audited transaction uses, so tables shared with an audited transaction keep
            // theirs.
            RemoveNotAuditedTablesTriggers(currentPlatform, settings);

            return TALTALINOutput.EndSection();
        }

        /// <summary>
        /// Creates TALTALINAudit objects in a knowledgebase.
        /// </summary>
        public static bool Do(KBModel model, Threading thread)
        {
            bool success = true;
            try
            {
                // Must come first: AuditedTransactions, NotAuditedTransactions and the
                // GetFileContent step read the current context model, not the model argument.
                LanviRa.Utils.Context.ChangeCurrentModel(model);

                string outputWindow = TALTALINOutput.DefaultWindow;
                TALTALINOutput.Clear(outputWindow);

                // The result is kept, but the trigger execution or warning below runs whatever
                // Generate returned, including after a cancellation.
                success = Generate(model, outputWindow, thread);

                AuditDBMS currentPlatform = Context.AuditDBMS;
                Settings settings = Settings.Instance;
                KBObject createAuditTrigger = CommonObjects.CreateAuditTriggersMain.GetExisting<Procedure>(model);

                // The settings property chooses between building and running the create-triggers
                // procedure now, and only telling the user to run it.
                if (ExecuteCreateTriggersCodeProperty.Instance.GetValue(settings))
                {
                    // Execute create triggers in the database
                    Setup.ExecuteInitializationScript(model, currentPlatform);

                    // BuildAndRun can change TALTALINOutput.Success. Saving and restoring it keeps
                    // the reported outcome that of generation alone.
                    bool originalRun = TALTALINOutput.Success;

                    LanviRa.Utils.Context.BuildAndRun(model, createAuditTrigger.Key);
                    TALTALINOutput.Success = originalRun;
                    TALTALINOutput.Message("Audit triggers automatically created in the database. You can change this behaviour by setting the '" + ExecuteCreateTriggersCodeProperty.Instance.DisplayName + "' property value to false.", new KBObjectPropertyPosition(Settings.Instance, ExecuteCreateTriggersCodeProperty.Instance.Name));
                }
                else
                {
                    // Do not execute
                    TALTALINOutput.Warning(string.Format("Audit triggers generated. Execute {0} to create them in the database.", CommonObjects.CreateAuditTriggersMain), new KBObjectAnyPosition(createAuditTrigger));
                    TALTALINOutput.Message("If you change the '" + ExecuteCreateTriggersCodeProperty.Instance.DisplayName + "' property value to true, Audit triggers are automatically created in the database after been generated.", new KBObjectPropertyPosition(Settings.Instance, ExecuteCreateTriggersCodeProperty.Instance.Name));
                }
            }
            catch (Exception ex)
            {
                // Any exception from generation or execution is reported as an internal error and
                // turns the result into failure.
                TALTALINOutput.InternalError(ex);
                success = false;
            }
            finally
            {
                // Runs on success and failure alike, so output capture always stops.
                TALTALINOutput.EndCapture();
            }

            // Short-circuit: EndSection is called only when success is still true, and the method
            // returns false otherwise.
            return success && TALTALINOutput.EndSection();
        }
        
        /// <summary>
        /// Removes the trigger sources of the tables no audited transaction uses.
        /// </summary>
        private static void RemoveNotAuditedTablesTriggers(AuditDBMS currentPlatform, Settings settings)
        {
            TALTALINOutput.Message("Removing triggers sources for not audited tables ...");

            // Transactions not audited
            foreach ((Transaction t, Table tbl) in NotAuditedTables)
            {
                // No target module is passed, so the metadata procedure name is qualified against
                // the transaction. The scripts directory is the one BasicObjects returns for a
                // null module.
                RemoveTableTriggersSources(t.Model, tbl, t, null, currentPlatform, settings);
            }
        }

        /// <summary>
        /// Deletes the metadata procedure and the trigger script files of a table.
        /// </summary>
        public static void RemoveTableTriggersSources(KBModel model, Table table, KBObject parent, Module targetModule, AuditDBMS currentPlatform, Settings settings)
        {
            // Removes the table's metadata procedure. Its name comes from the settings and is
            // qualified against targetModule when one is given, otherwise against parent.
            KBObjectUtils.Delete(model, typeof(Procedure).GUID, KBObjectUtils.GetQualifiedObjectName(TableMetadataProcedureNameProperty.Instance.GetValue(settings, table), targetModule ?? parent));

            // For every operation value, both the create and the drop trigger files are deleted
            // from the scripts directory, one pair per operation.
            foreach (Constants.AUDIT_PROC_DBMS_OPERATION_VALUES op in Enum.GetValues(typeof(Constants.AUDIT_PROC_DBMS_OPERATION_VALUES)))
            {
                FileUtils.Delete(Path.Combine(BasicObjects.GetScriptsFileFullDirectory(targetModule), currentPlatform.CreateTriggerFileName(table, op)));
                FileUtils.Delete(Path.Combine(BasicObjects.GetScriptsFileFullDirectory(targetModule), currentPlatform.DropTriggerFileName(table, op)));
            }
        }

        /// <summary>
        /// [model]GetFileContent Procedure
        /// </summary>
        private static void GenerateGetFileContent()
        {
            // Variables of the generated procedure: a file handle, a 1024-character name and a
            // 4096-character content buffer.
            VariableDefinition varFile = new VariableDefinition("file", FieldDefinition.DataTypes.File);
            VariableDefinition varFileName = new VariableDefinition("fileName", FieldDefinition.DataTypes.Character, 1024);
            VariableDefinition varFileContent = new VariableDefinition("fileContent", FieldDefinition.DataTypes.Character, 4096);

            Procedure proc = KBObjectUtils.Get<Procedure>(LanviRa.Utils.Context.Model, CommonObjects.GetFileContentProcedure, null);
            TALTALINOutput.Message(string.Format("Generating {0} ...", proc.QualifiedName));

            varFile.AddTo(proc);
            varFileName.AddTo(proc);
            varFileContent.AddTo(proc);

            Rules rules = new Rules();
            // Generated signature: file name in, content out.
            rules.Parm(new Rules.ParameterDefinition(varFileName, Rules.ParameterUsage.IN), new Rules.ParameterDefinition(varFileContent, Rules.ParameterUsage.OUT));

            Source src = new Source();
            src.Comment(Constants.GeneratedByComment);
            // Emitted logic: point the file at the name and open it for reading. On a non-zero
            // ErrCode, show a status message with the source and error description and return
            // empty content; otherwise read all text and close the file, which happens only on
            // that branch.
            src.AssignVariableProperty(varFile, "Source", varFileName.Name);
            src.VariableMethod(varFile, "OpenRead()");
            src.If(varFile.Name + ".ErrCode <> 0");
            src.StatusMessage("Error leyendo %1. El texto del error es: %2.", new string[] { varFile.Name + ".Source", varFile.Name + ".ErrDescription" });
            src.VariableMethod(varFileContent, "SetEmpty()");
            src.Else();
            src.AssignVariable(varFileContent, varFile.Name + ".ReadAllText()");
            src.VariableMethod(varFile, "Close()");
            src.Endif();

            // Source and rules are replaced only when the generated text differs, which leaves
            // unchanged parts untouched. Save is called in either case.
            if (src.Content != proc.ProcedurePart.Source)
                proc.ProcedurePart.Source = src.Content;
            if (rules.Content != proc.Rules.Source)
                proc.Rules.Source = rules.Content;
            proc.Save();
        }

        /// <summary>
        /// [model]GetAllAuditedTables Procedure
        /// </summary>
        /// <param name="model"></param>
        public static bool GenerateGetAllAuditedTables(KBModel model)
        {
            try
            {
                Procedure proc = KBObjectUtils.Get<Procedure>(model, CommonObjects.GetAllAuditedTablesProcedure, null);
                TALTALINOutput.Message("Generating " + proc.QualifiedNameString + " ...");

                // Adds the shared static collection variable described at its declaration.
                tblCollectionVariable.AddTo(proc);

                Rules rules = new Rules();
                rules.Parm(new Rules.ParameterDefinition(tblCollectionVariable, Rules.ParameterUsage.OUT));

                Source src = new Source();
                src.Comment(Constants.GeneratedByComment);

                // One Add call per audited table, in transaction and level order, with the table
                // name delimited as text. Tables shared by several audited transactions are added
                // more than once.
                foreach (Table t in AuditedTables)
                {
                    src.VariableMethod(tblCollectionVariable, "Add(" + Tools.DelimitText(t.Name) + ")");
                }

                if (src.Content != proc.ProcedurePart.Source)
                    proc.ProcedurePart.Source = src.Content;
                if (rules.Content != proc.Rules.Source)
                    proc.Rules.Source = rules.Content;
                proc.Save();
            }
            catch (ValidationException ex)
            {
                // Only validation errors are caught, reported and turned into false. Any other
                // exception propagates to the caller.
                TALTALINOutput.Error(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// [instance][AuditDatastore]DropAllTriggers.sql
        /// </summary>
        private static void GenerateDropAllTriggersScript()
        {
            // The StreamWriter constructor replaces any existing file at this fixed path in the
            // scripts directory. An empty file is still written when no transaction is audited.
            StreamWriter sw = new StreamWriter(Path.Combine(BasicObjects.ScriptsFileFullDirectory, "TALTALINAuditDropAllTriggers.sql"));
            foreach (Transaction t in AuditedTransactions)
            {
                foreach (TransactionLevel l in t.Structure.GetLevels())
                {
                    Table table = l.AssociatedTable;
                    foreach (Constants.AUDIT_PROC_DBMS_OPERATION_VALUES op in Enum.GetValues(typeof(Constants.AUDIT_PROC_DBMS_OPERATION_VALUES)))
                    {
                        // Only operations whose trigger is enabled for the transaction get a drop
                        // statement, and each statement is followed by the platform's batch
                        // delimiter.
                        if (CreateAuditTriggers.TriggerEnabled(op, t))
                        {
                            // Statement name
                            string triggerName = Context.AuditDBMS.TriggerQualifiedName(table, op);
                            // Statement
                            sw.WriteLine(Context.AuditDBMS.DropTriggerStatement(triggerName, table));
                            // Delimiter
                            Context.AuditDBMS.DelimitBatch(sw);
                        }
                    }
                }
            }
            sw.Close();
        }

        /// <summary>
        /// [model]TALTALINAuditDatastoreName Procedure
        /// </summary>
        /// <param name="model"></param>
        public static void GenerateTALTALINAuditDatastoreName(KBModel model)
        {
            // Same pattern as the other generators: get the procedure, add one OUT variable, emit
            // the source, then update only what changed and save.
            Procedure proc = KBObjectUtils.Get<Procedure>(model, CommonObjects.TALTALINAuditDatastoreNameProcedure, null);
            TALTALINOutput.Message(string.Format("Generating {0} ...", proc.QualifiedName));

            VariableDefinition varDatastoreName = new VariableDefinition("DatastoreName", FieldDefinition.DataTypes.Character, 20);
            varDatastoreName.AddTo(proc);

            Rules rules = new Rules();

            rules.Parm(new Rules.ParameterDefinition(varDatastoreName, Rules.ParameterUsage.OUT));

            Source src = new Source();
            src.Comment(Constants.GeneratedByComment);

            // Audited role returns 'TALTALINAudit'; every other role, including unknown values,
            // returns 'Default'.
            switch (KnowledgeBaseRoleProperty.GetValue())
            {
                case AuditKnowledgebaseRole.Audited:
                    src.AssignVariable(varDatastoreName, "!'TALTALINAudit'");
                    break;
                default:
                    src.AssignVariable(varDatastoreName, "!'Default'");
                    break;
            }

            if (src.Content != proc.ProcedurePart.Source)
                proc.ProcedurePart.Source = src.Content;
            if (rules.Content != proc.Rules.Source)
                proc.Rules.Source = rules.Content;
            proc.Save();
        }

        /// <summary>
        /// [model]TALTALINAuditSchemeName Procedure
        /// </summary>
        /// <param name="model"></param>
        public static void GenerateTALTALINAuditSchemeName(KBModel model)
        {
            Procedure proc = KBObjectUtils.Get<Procedure>(model, CommonObjects.SchemeNameProcedure, null);
            TALTALINOutput.Message(string.Format("Generating {0} ...", proc.QualifiedName));

            // The 20-character OUT variable holds the schema name returned by
            // AuditDBMS.GetAnalyzerSchema.
            VariableDefinition varSchemeName = new VariableDefinition("ScheName", FieldDefinition.DataTypes.Character, 20);
            varSchemeName.AddTo(proc);

            Rules rules = new Rules();

            rules.Parm(new Rules.ParameterDefinition(varSchemeName, Rules.ParameterUsage.OUT));

            Source src = new Source();
            src.Comment(Constants.GeneratedByComment);

            var name = AuditDBMS.GetAnalyzerSchema(model);
            // The schema name is written into the generated source as a literal, so the procedure
            // returns the value known at generation time.
            src.AssignVariable(varSchemeName, "!'" + name + "'");

            if (src.Content != proc.ProcedurePart.Source)
                proc.ProcedurePart.Source = src.Content;
            if (rules.Content != proc.Rules.Source)
                proc.Rules.Source = rules.Content;
            proc.Save();
        }

        /// <summary>
        /// [model]TALTALINAudit_CreateAuditMetadata Procedure
        /// </summary>
        /// <param name="model"></param>
        /// <param name="currentPlatform"></param>
        public static bool GenerateCreateAuditMetadataProcedure(KBModel model, AuditDBMS currentPlatform)
        {
            Procedure proc = KBObjectUtils.Get<Procedure>(model, CommonObjects.CreateAuditMetadataProcedure, null);
            TALTALINOutput.Message(string.Format("Updating {0} ...", proc.QualifiedName));

            Source src = new Source();
            src.Comment(Constants.GeneratedByComment);

            QualifiedName name = null;

            foreach (Transaction t in GetAuditedTransactions(model))
            {
                foreach (TransactionLevel l in t.Structure.GetLevels())
                {
                    // Each level's table metadata procedure is called. Its name comes from this
                    // model's settings and is qualified against the transaction that owns the
                    // level.
                    name = KBObjectUtils.GetQualifiedObjectName(TableMetadataProcedureNameProperty.Instance.GetValue(Settings.Get(model), l.AssociatedTable), t);
                    src.Call(name.ToString());
                }
            }
            // Unlike the other generators, this one sets no rules and calls Save only when the
            // source changed. A validation error on save is reported and returns false.
            if (src.Content != proc.ProcedurePart.Source)
            {
                proc.ProcedurePart.Source = src.Content;
                try
                {
                    proc.Save();
                }
                catch (ValidationException ex)
                {
                    TALTALINOutput.Error(ex);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// [instance][AuditDatastore]CreateAllTriggers.sql
        /// Batch script to drop and create the triggers
        /// </summary>
        /// <param name="model"></param>
        /// <param name="currentPlatform"></param>
        public static void GenerateCreateAllTriggersScript(KBModel model, AuditDBMS currentPlatform)
        {
            TALTALINAuditHelpers.AuditAttributeCollection attributeCollection = null;

            // Same path that GenerateForAllAudited writes, so whichever runs later leaves its
            // content in the file.
            string file = Path.Combine(BasicObjects.ScriptsFileFullDirectory, "TALTALINAuditCreateAllTriggers.sql");
            TALTALINOutput.Message("Updating " + file + " ...");

            StreamWriter sw = new StreamWriter(file);
            sw.WriteLine(currentPlatform.Comment(Constants.GeneratedByWithTimestampComment));
            sw.WriteLine(currentPlatform.Comment(currentPlatform.GeneratedForText));

            foreach (Transaction t in GetAuditedTransactions(model))
            {
                // Comment for next batch
                sw.WriteLine(currentPlatform.Comment("Transaction " + t.Name));

                foreach (TransactionLevel l in t.Structure.GetLevels())
                {
                    // Every operation gets a drop statement followed by a create statement, with
                    // no TriggerEnabled check. Each statement is separated by the batch delimiter.
                    foreach (Constants.AUDIT_PROC_DBMS_OPERATION_VALUES op in Enum.GetValues(typeof(Constants.AUDIT_PROC_DBMS_OPERATION_VALUES)))
                    {
                        // Statement name
                        string triggerName = currentPlatform.TriggerQualifiedName(l.AssociatedTable, op);
                        sw.WriteLine(currentPlatform.DropTriggerStatement(triggerName, l.AssociatedTable));
                        // Delimiter
                        currentPlatform.DelimitBatch(sw);

                        // Auditable attributes are computed for each table and passed both to
                        // GetConditions and to the create statement.
                        attributeCollection = TALTALINAuditHelpers.GetAuditableAttributes(t, l.AssociatedTable);

                        // Statement
                        string statement = currentPlatform.CreateTriggerStatement(triggerName, t, l.AssociatedTable, op, currentPlatform.GetConditions(t, op, attributeCollection), attributeCollection);
                        sw.Write(statement);
                        // Delimiter
                        currentPlatform.DelimitBatch(sw);
                    }
                }
            }
            sw.Close();
        }

        /// <summary>
        /// Generates the create triggers script and the metadata procedure for all audited transactions
        /// </summary>
        /// <param name="model"></param>
        /// <param name="currentPlatform"></param>
        /// <param name="thread"></param>
        public static void GenerateForAllAudited(KBModel model, AuditDBMS currentPlatform, Threading thread)
        {
            // Same file as GenerateCreateAllTriggersScript, and the writer replaces any existing
            // content.
            string file = Path.Combine(BasicObjects.ScriptsFileFullDirectory, "TALTALINAuditCreateAllTriggers.sql");
            TALTALINOutput.Message("Updating " + file + " ...");

            StreamWriter sw = new StreamWriter(file);
            sw.WriteLine(currentPlatform.Comment(Constants.GeneratedByWithTimestampComment));
            sw.WriteLine(currentPlatform.Comment(currentPlatform.GeneratedForText));

            Source src = new Source();
            src.Comment(Constants.GeneratedByComment);

            // Iterates the current context model's transactions, not the model argument; Do makes
            // the two the same. One writer and one source buffer are passed to every
            // ForTransaction call, and the buffer later becomes the metadata procedure body.
            foreach (Transaction trn in AuditedTransactions)
            {
                CreateAuditTriggers.ForTransaction(model, trn, currentPlatform, null, sw, src);

                // Cancellation is checked after each transaction, so the current one always
                // finishes. The file is still closed, and the metadata procedure is updated with
                // whatever was collected so far.
                if (thread != null)
                    if (thread.CancelRequested)
                        break;
            }

            sw.Close();

            Procedure proc;
            proc = KBObjectUtils.Get<Procedure>(model, CommonObjects.CreateAuditMetadataProcedure, null);
            // The procedure body is replaced and saved only when the collected source differs from
            // it.
            if (src.Content != proc.ProcedurePart.Source)
            {
                TALTALINOutput.Message(string.Format("Updating {0} ...", proc.QualifiedName));
                proc.ProcedurePart.Source = src.Content;
                proc.Save();
            }
        }
    }
}
