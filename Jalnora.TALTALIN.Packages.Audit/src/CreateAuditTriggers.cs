/*
 * Turns audit settings on a transaction into audit metadata procedures and database trigger
 * scripts. For each level of the transaction, a procedure is built that records the entity, the
 * table, and optionally the attributes, and reads trigger scripts from disk. The same pass writes
 * a separate create and drop script file for each enabled operation and also appends those
 * statements to a combined writer supplied by the caller. Disabled operations get empty trigger
 * variables in the procedure, and their script files are deleted. TriggerEnabled and the
 * Audit*Property classes supply the per-operation switches that keep the procedure and the files
 * consistent.
 */
namespace Jalnora.TALTALIN.Packages.Audit
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;

    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.K2BAudit.Entities;

    using LanviRa.Utils;
    using Settings = Jalnora.TALTALINAudit.Entities.Settings;

    using static Jalnora.TALTALIN.Packages.Audit.Constants;

    /// <summary>
    /// Stateless generator whose public methods are all static; the only shared state is the
    /// RootDirectory variable definition below.
    /// </summary>
    public class CreateAuditTriggers
    {
        /// <summary>
        /// One definition, a 2048-character Character variable, is shared by every generated
        /// procedure and added to each one by AddTo in ForTransaction.
        /// </summary>
        private static VariableDefinition rootDirectoryVariable = new VariableDefinition("RootDirectory", FieldDefinition.DataTypes.Character, 2048);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ForTransaction(KBModel model, Transaction trn, AuditDBMS currentPlatform)
        {
            return ForTransaction(model, trn, currentPlatform, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ForTransaction(KBModel model, Transaction trn, AuditDBMS currentPlatform, Module module)
        {
            // The combined script goes to an in-memory writer and the attribute-description calls
            // go to a new Source, and neither is returned, so callers of this overload get only
            // the procedures and the per-operation script files.
            return ForTransaction(model, trn, currentPlatform, module, new StreamWriter(new MemoryStream(), Encoding.UTF8), new Source());
        }

        /// <summary>
        /// This method create procedures to register insert/update/delete operations;
        /// When the targetModule is NULL, the transaction is used as the reference to create the procedure.
        /// It also writes the trigger creation and drop scripts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ForTransaction(KBModel model, Transaction trn, AuditDBMS currentPlatform, Module targetModule, StreamWriter createAllTriggersScriptFile, Source setAllAttributesDescriptionsSource)
        {
            bool result = true;
            Settings settings = Settings.Instance;
            // When false, the attribute registration block near the end of the level loop is
            // skipped entirely.
            bool allAttributesAreGenerated = AuditSetAttributesDescriptionsProperty.Instance.GetValue(settings);

            // Closed by EndSection in the return statement.
            TALTALINOutput.StartNestedSection($"Enabling audit for transaction {trn.Name}");
            createAllTriggersScriptFile.WriteLine(currentPlatform.Comment($"Transaction {trn.Name}"));

            // Each level maps to one table, and each table gets its own metadata procedure and its
            // own set of trigger files.
            foreach (TransactionLevel level in trn.Structure.GetLevels())
            {
                Table table = level.AssociatedTable;
                string tableMetadataOpenProc = TableMetadataProcedureNameProperty.Instance.GetValue(settings, table);

                // The procedure lives under the target module when one is given, otherwise under
                // the transaction itself.
                Procedure saveEntityProc = KBObjectUtils.GetProcedure(model, tableMetadataOpenProc, (KBObject)targetModule ?? trn);
                TALTALINOutput.Message($"Generating {saveEntityProc.QualifiedNameString}");
                // Set only when different, so a procedure that already carries the value is not
                // rewritten.
                if (AuditProcedureTypeProperty.Instance.GetValue(saveEntityProc) != AuditProcedureTypePropertyValues.Metadata)
                {
                    AuditProcedureTypeProperty.Instance.SetValue(saveEntityProc, AuditProcedureTypePropertyValues.Metadata);
                }

                KBObjectReference objectReference = new KBObjectReference(table);
                if (AssociatedTableProperty.Instance.GetValue(saveEntityProc) != objectReference)
                {
                    AssociatedTableProperty.Instance.SetValue(saveEntityProc, objectReference);
                }

                // Added before the source is built because the generated code assigns and reads
                // &RootDirectory.
                rootDirectoryVariable.AddTo(saveEntityProc);

                // Arguments for SaveAuditedTableProcedure. They are the table name and
                // description, followed by one create and one drop variable per operation in enum
                // order. The SaveAuditedTableProcedure call below depends on that order.
                List<string> saveAuditedTableArguments = new List<string>
                                                         {
                                                             "!" + Tools.DelimitText(table.Name),
                                                             Tools.DelimitText(table.Description)
                                                         };
                Source source = new Source();
                source.Comment(Constants.GeneratedByComment);
                // Assigned first so that every later file read in the generated source has the
                // scripts directory available.
                source.AssignVariable(rootDirectoryVariable, $"{LanviRa.Utils.CommonObjects.GetScriptsDirectory.QualifiedNameStr}()");
                source.NewLine();

                VariableDefinition variableEntityId = new VariableDefinition("EntityId", CommonObjects.EntityId.GetExisting<Domain>(model));
                variableEntityId.AddTo(saveEntityProc);

                // The entity is registered under the table's best associated transaction, which
                // need not be trn itself.
                source.Method(variableEntityId, LanviRa.Utils.CommonObjects.SaveAuditedEntityProcedure, new string[] { "!" + Tools.DelimitText(table.BestAssociatedTransaction.Name), Tools.DelimitText(table.BestAssociatedTransaction.Description) });
                source.NewLine();

                // First loop: it builds the procedure source and its arguments; the second loop
                // below writes the matching script files. Each enum value adds two arguments, so
                // with INS, UPD and DLT as the only values the argument list holds 2 + 3 × 2 = 8
                // entries.
                foreach(AUDIT_PROC_DBMS_OPERATION_VALUES mode in typeof(AUDIT_PROC_DBMS_OPERATION_VALUES).GetEnumValues())
                {
                    VariableDefinition variableCreateTrigger = new VariableDefinition("Create<Operation>Trigger".Replace("<Operation>", Constants.AuditProcOperationValues(mode)), FieldDefinition.DataTypes.Character, 2048);
                    variableCreateTrigger.AddTo(saveEntityProc);

                    VariableDefinition variableDropTrigger = new VariableDefinition("Drop<Operation>Trigger".Replace("<Operation>", Constants.AuditProcOperationValues(mode)), FieldDefinition.DataTypes.Character, 2048);
                    variableDropTrigger.AddTo(saveEntityProc);

                    // A disabled operation still declares and passes both variables, set empty, so
                    // argument positions stay fixed whatever the switches are.
                    if (TriggerEnabled(mode, trn))
                    {
                        // The generated code reads the script at run time using the same
                        // CreateTriggerFileName and DropTriggerFileName results that the second
                        // loop writes under ScriptsFileFullDirectory.
                        source.AssignVariable(variableCreateTrigger, $"{LanviRa.Utils.CommonObjects.GetFileContentProcedure.QualifiedName}(&RootDirectory + !\"{currentPlatform.CreateTriggerFileName(table, mode)}\")");
                        source.AssignVariable(variableDropTrigger, $"{LanviRa.Utils.CommonObjects.GetFileContentProcedure.QualifiedName}(&RootDirectory + !\"{currentPlatform.DropTriggerFileName(table, mode)}\")");
                    }
                    else
                    {
                        source.VariableMethod(variableCreateTrigger, "SetEmpty()");
                        source.VariableMethod(variableDropTrigger, "SetEmpty()");
                    }

                    saveAuditedTableArguments.Add(variableCreateTrigger.Name);
                    saveAuditedTableArguments.Add(variableDropTrigger.Name);
                }

                VariableDefinition variableTableId = new VariableDefinition("TableId", CommonObjects.TableId.GetExisting<Domain>(model));
                variableTableId.AddTo(saveEntityProc);

                // TableId comes from SaveAuditedTableProcedure and then links the table to the
                // entity recorded above.
                source.Method(variableTableId, LanviRa.Utils.CommonObjects.SaveAuditedTableProcedure, saveAuditedTableArguments.ToArray());
                source.NewLine();

                source.Call(LanviRa.Utils.CommonObjects.SaveEntityTableRelationshipProcedure, new string[] { variableEntityId.Name, variableTableId.Name });
                source.NewLine();

                if (allAttributesAreGenerated)
                {
                    // One AttributeId variable is reused for every attribute, and each iteration
                    // overwrites it before it is linked to the table.
                    VariableDefinition variableAttributeId = new VariableDefinition("AttributeId", CommonObjects.AttributeId.GetExisting<Domain>(model));
                    variableAttributeId.AddTo(saveEntityProc);

                    foreach (TableAttribute tableAttribute in TALTALINAuditHelpers.GetAuditableAttributes(trn, table).GetTableAttributes())
                    {
                        // The attribute is identified by its GUID, passed through Guid.FromString,
                        // together with its name and description.
                        source.Method(variableAttributeId, LanviRa.Utils.CommonObjects.SaveAuditedAttributeProcedure, new string[] { $"Guid.FromString(!\"{tableAttribute.Attribute.Guid}\")", "!\"" + tableAttribute.Attribute.Name + "\"", Tools.DelimitText(tableAttribute.Attribute.Description) });
                        source.Call(LanviRa.Utils.CommonObjects.SaveTableAttributeRelationshipProcedure, new string[] { variableTableId.Name, variableAttributeId.Name });
                    }

                    source.NewLine();
                }

                // Commit comes before Content is read; the comparison below then skips reassigning
                // an identical source.
                source.Commit();
                if (saveEntityProc.ProcedurePart.Source != source.Content)
                {
                    saveEntityProc.ProcedurePart.Source = source.Content;
                }

                // Saved on every run, even when no property or source changed.
                saveEntityProc.Save();
                // Collects one call per generated procedure into the caller's shared source.
                setAllAttributesDescriptionsSource.Call(saveEntityProc.QualifiedNameString);

                // All needed triggers
                foreach(AUDIT_PROC_DBMS_OPERATION_VALUES mode in typeof(AUDIT_PROC_DBMS_OPERATION_VALUES).GetEnumValues())
                {
                    // Paths are computed for every operation because the disabled branch needs
                    // them to delete the files.
                    string dropTriggerScriptFile = Path.Combine(BasicObjects.ScriptsFileFullDirectory, currentPlatform.DropTriggerFileName(table, mode));
                    string createTriggerScriptFile = Path.Combine(BasicObjects.ScriptsFileFullDirectory, currentPlatform.CreateTriggerFileName(table, mode));
                    if (TriggerEnabled(mode, trn))
                    {
                        string triggerName = currentPlatform.TriggerQualifiedName(table, mode);
                        string dropTriggerInstructions = currentPlatform.DropTriggerStatement(triggerName, table);

                        TALTALINOutput.Message($"Generating {dropTriggerScriptFile}");
                        // This StreamWriter constructor creates or overwrites the file, so a rerun
                        // replaces the previous script.
                        StreamWriter dropTriggerScriptContent = new StreamWriter(dropTriggerScriptFile);
                        dropTriggerScriptContent.WriteLine(currentPlatform.Comment(currentPlatform.GeneratedForText));
                        dropTriggerScriptContent.WriteLine(dropTriggerInstructions);
                        dropTriggerScriptContent.Close();

                        // In the combined script, each trigger is dropped before it is created and
                        // each statement is followed by a batch delimiter, so the script can be
                        // run repeatedly.
                        createAllTriggersScriptFile.WriteLine(dropTriggerInstructions);
                        currentPlatform.DelimitBatch(createAllTriggersScriptFile);

                        // Auditable attributes are fetched again for each enabled operation and
                        // feed both the trigger condition and the trigger body.
                        TALTALINAuditHelpers.AuditAttributeCollection auditableTableAttributes = TALTALINAuditHelpers.GetAuditableAttributes(trn, table);
                        string conditions = currentPlatform.GetConditions(trn, mode, auditableTableAttributes);
                        string scriptStatement = currentPlatform.CreateTriggerStatement(triggerName, trn, table, mode, conditions, auditableTableAttributes);

                        StreamWriter createTriggerScriptContent = new StreamWriter(createTriggerScriptFile);
                        TALTALINOutput.Message($"Generating {createTriggerScriptFile}");
                        createTriggerScriptContent.WriteLine(currentPlatform.Comment(currentPlatform.GeneratedForText));
                        createTriggerScriptContent.Write(scriptStatement);
                        createTriggerScriptContent.Close();

                        createAllTriggersScriptFile.Write(scriptStatement);
                        currentPlatform.DelimitBatch(createAllTriggersScriptFile);
                    }
                    else
                    {
                        // Removes scripts left by a run where this operation was enabled, matching
                        // the empty variables the procedure now holds.
                        FileUtils.Delete(dropTriggerScriptFile);
                        FileUtils.Delete(createTriggerScriptFile);
                    }
                }
            }

            // The non-short-circuit & makes EndSection run even when result is already false, so
            // the section opened by StartNestedSection at the top is always closed.
            return TALTALINOutput.EndSection() & result;
        }

        /// <summary>
        /// Reads the insert, update or delete switch from the transaction; any other enum value
        /// counts as disabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TriggerEnabled(AUDIT_PROC_DBMS_OPERATION_VALUES operation, Transaction trn)
        {
            switch (operation)
            {
                case AUDIT_PROC_DBMS_OPERATION_VALUES.INS:
                    return AuditInsertProperty.Instance.GetValue(trn);
                case AUDIT_PROC_DBMS_OPERATION_VALUES.UPD:
                    return AuditUpdateProperty.Instance.GetValue(trn);
                case AUDIT_PROC_DBMS_OPERATION_VALUES.DLT:
                    return AuditDeleteProperty.Instance.GetValue(trn);
            }

            return false;
        }

        /// <summary>
        /// Convenience overload that discards which property supplied the condition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTriggerCondition(AUDIT_PROC_DBMS_OPERATION_VALUES mode, Transaction trn)
        {
            return GetTriggerCondition(mode, trn, out Property<string> property);
        }

        /// <summary>
        /// Chooses the condition property for the operation, returns its value on the transaction,
        /// and hands the chosen property back through the out parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTriggerCondition(AUDIT_PROC_DBMS_OPERATION_VALUES mode, Transaction trn, out Property<string> property)
        {
            property = null;

            switch (mode)
            {
                case AUDIT_PROC_DBMS_OPERATION_VALUES.INS:
                    property = AuditInsertConditionProperty.Instance;
                    break;
                case AUDIT_PROC_DBMS_OPERATION_VALUES.UPD:
                    property = AuditUpdateConditionProperty.Instance;
                    break;
                case AUDIT_PROC_DBMS_OPERATION_VALUES.DLT:
                    property = AuditDeleteConditionProperty.Instance;
                    break;
            }

            return property.GetValue(trn);
        }
    }
}
