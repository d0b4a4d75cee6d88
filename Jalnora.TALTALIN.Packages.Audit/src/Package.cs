/*
 * Hooks the audit package into the host IDE. Initialize registers the settings object type and the
 * audit property definitions for several object kinds, then subscribes to model open and close.
 * Build, database-creation and impact-analysis events each drive ImpactAnalysis:
 * BeforeImpactAnalysis and failed builds reset its state, and successful builds execute it. The
 * static m_lastIarResult carries the latest impact-analysis result to AfterCopyModel, which uses
 * it once. The CheckAuthorization overloads and CheckFreeAuthorization ask the protection helper
 * for a paid or free license, and saving an audited transaction validates its conditions first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Practices.CompositeUI.EventBroker;
using Jalnora.Architecture.BL.Framework.Packages;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.Structure;
using Jalnora.Genexus.Common.Services;
using LanviRa.Utils;
using Constants = LanviRa.Utils.Constants;
using AuditHelperPol = LanviRa.Utils.AuditHelperPol;
using LanviRa.Utils.Language;
using Jalnora.TALTALIN.Packages.Audit.Versioning;
using Jalnora.K2BAudit.Entities;

namespace Jalnora.TALTALIN.Packages.Audit
{
    /// <summary>
    /// Gives the package class a fixed GUID, so its type identity stays the same from build to
    /// build.
    /// </summary>
    [Guid("644bb468-612e-480d-baec-c2510b4c9c85")]
    public class Package : AbstractPackage, IGxPackageBL
    {
        /// <summary>
        /// Static, so it is shared by every Package instance. AfterCreateDatabase and
        /// AfterImpactAnalysis set it, and AfterCopyModel clears it once it has been used, so a
        /// later copy does not process the same result again.
        /// </summary>
        private static ImpactAnalysisEventArgs m_lastIarResult;

        public override string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "K2B Audit";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Initialize(IGxServiceProvider services)
        {
            // The base initialization runs before this class registers object types and property
            // definitions through the base class's AddObjectType and AddPropertiesDefinition.
            base.Initialize(services);
            LoadObjectTypes();
            LoadAuditProperties();

            // Environment_Opened runs the settings migration and upgrade checks each time a model
            // is opened.
            Context.Opened += new Context.EnvironmentChangedEvent(Environment_Opened);
            Context.Closed += new Context.EnvironmentChangedEvent(Environment_Closed);
        }

        /// <summary>
        /// Before each build, a new ImpactAnalysis for the design model generates against the
        /// target model and receives the build's main object. AfterBuild then either executes or
        /// resets the ImpactAnalysis state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [EventSubscription("event://Genexus/BeforeBuild")] //AddRemoveDBAudit
        private void BeforeBuild(object sender, BuildEventArgs args)
        {
            (new ImpactAnalysis (args.DesignModel)).Generate(args.DesignModel, args.TargetModel, ImpactAnalysis.CallingEvent.BeforeBuild, args.MainObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [EventSubscription("event://Genexus/AfterBuild")] //MaintainTriggersState
        private void AfterBuild(object sender, BuildResultEventArgs args)
        {
            if (!args.Result)
            {
                //if build has errors, ImpactAnalysis.Execute() is not called and it will not reset its state
                ImpactAnalysis.ResetState(args.DesignModel, ImpactAnalysis.CallingEvent.AfterBuild);
                return;
            }
            // On success, Execute runs on the design model alone and so also clears the state
            // built up since BeforeBuild.
            ImpactAnalysis.Execute(args.DesignModel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [EventSubscription("event://Genexus/AfterCreateDatabase")] //AddRemoveDBAudit
        public void AfterCreateDatabase(object sender, ImpactAnalysisEventArgs args)
        {
            // The arguments are stored for AfterCopyModel. Generate then runs with a null main
            // object, unlike the BeforeBuild call.
            m_lastIarResult = args;
            (new ImpactAnalysis (args.KB.DesignModel)).Generate(args.KB.DesignModel, args.KB.Environment.TargetModel, ImpactAnalysis.CallingEvent.AfterCreate, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [EventSubscription("event://Genexus/BeforeImpactAnalysis")]
        public void BeforeImpactAnalysis(object sender, KBModelCancelEventArgs args)
        {
            // Clears the ImpactAnalysis state before a new analysis, so the Generate call in
            // AfterImpactAnalysis starts from a reset state.
            ImpactAnalysis.ResetState(args.KBModel.Environment.DesignModel, ImpactAnalysis.CallingEvent.BeforeImpact);
        }
            
        [MethodImpl(MethodImplOptions.NoInlining)]
        [EventSubscription("event://Genexus/AfterImpactAnalysis")] //AddRemoveDBAudit
        public void AfterImpactAnalysis(object sender, ImpactAnalysisEventArgs args)
        {
            // A later analysis overwrites any earlier stored result that no model copy has used
            // yet.
            m_lastIarResult = args;
            (new ImpactAnalysis (args.KB.DesignModel)).Generate(args.KB.DesignModel, args.KB.Environment.TargetModel, ImpactAnalysis.CallingEvent.AfterImpact, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [EventSubscription("event://KnowledgeBase/AfterCopyModel")]
        private void AfterCopyModel(object sender, CopyModelEventArgs args)
        {
            // Update AnalyzerDatabase if required
            if (m_lastIarResult != null)
            {
                // The result and a snapshot of the items are taken and the field is cleared before
                // Execute runs. The stored result is therefore handled only once, even if a later
                // call throws.
                AnalysisResult state = m_lastIarResult.Result;
                var items = new List<ImpactAnalysisResult>(m_lastIarResult.Items);
                m_lastIarResult = null;

                ImpactAnalysis.Execute(args.KB.DesignModel);
                InitializeActivityLog(args.KB.DesignModel, state, items);
            }

            // The forcing change is applied only when the copy targets the model that the
            // utilities currently treat as current.
            if (args.ToModel == LanviRa.Utils.Context.Model)
            {
                Context.ForceChangeCurrentModel(args.ToModel);
            }
        }

        /// <summary>
        /// Sets up the activity-log analyzer database only when three conditions hold. The analysis
        /// found differences without redundancy, the knowledge-base role property is Analyzer or
        /// AllRoles, and some item that is not a redundancy procedure names the log-entry table,
        /// compared case-insensitively. For example, if the items name Customer and k2btlogent and
        /// neither is redundant, the second match makes one AnalyzerDatabase call and the loop
        /// stops.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InitializeActivityLog(KBModel model, AnalysisResult result, List<ImpactAnalysisResult> items)
        {
            if (result != AnalysisResult.ObjectsDifferWithoutRedundancy) return;

            var setup = ActivityLogKbRoleProperty.GetValue();
            if (setup != ActivityLogKnowledgebaseRole.Analyzer && setup != ActivityLogKnowledgebaseRole.AllRoles) return;

            foreach (var item in items)
            {
                if (!item.IsRedundancyProc && String.Equals(item.TableName, "K2BTLogEnt", StringComparison.InvariantCultureIgnoreCase))
                {
                    SetupActivityLog.AnalyzerDatabase(model, false);
                    return;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [EventSubscription("event://KnowledgeBase/AfterSetActiveVersion")]
        private void OnAfterSetActiveVersion(object sender, KBEventArgs args)
        {
            // Switching the active version points the tracked current model at that knowledge
            // base's design model.
            Context.ChangeCurrentModel(args.KB.DesignModel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [EventSubscription("event://KnowledgeBase/BeforeCloseKB")]
        public void BeforeCloseKB(object sender, EventArgs args)
        {
            // Lets the shared context drop its knowledge-base state before the knowledge base
            // closes.
            Context.KBClosed();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadAuditProperties()
        {
            // Transaction properties
            string definitionKeyTransaction = DefinitionsHelper.GetPropertiesDefinitionKey<Transaction>();
            // Each object kind gets its own PropertiesDefinition, keyed by DefinitionsHelper for
            // that type. This one local variable is reassigned for each kind.
            PropertiesDefinition definition;

            definition = new PropertiesDefinition(definitionKeyTransaction);
            definition.Add(HasAuditProperty.PropertyDefinition);
            definition.Add(AuditInsertProperty.PropertyDefinition);
            definition.Add(AuditInsertConditionProperty.PropertyDefinition);
            definition.Add(AuditUpdateProperty.PropertyDefinition);
            definition.Add(AuditUpdateConditionProperty.PropertyDefinition);
            definition.Add(AuditUnchangedUpdatesProperty.PropertyDefinition);
            definition.Add(AuditDeleteProperty.PropertyDefinition);
            definition.Add(AuditDeleteConditionProperty.PropertyDefinition);
            // The definition is registered under the same key that was used to build it.
            AddPropertiesDefinition(definitionKeyTransaction, definition);

            // Structure properties
            string definitionKeyTable = DefinitionsHelper.GetPropertiesDefinitionKey<Table>();
            // Table definitions hold only the trigger-name properties for insert, update and
            // delete.
            definition = new PropertiesDefinition(definitionKeyTable);
            definition.Add(InsertTriggerNameProperty.PropertyDefinition);
            definition.Add(UpdateTriggerNameProperty.PropertyDefinition);
            definition.Add(DeleteTriggerNameProperty.PropertyDefinition);
            AddPropertiesDefinition(definitionKeyTable, definition);

            // Procedure properties
            string definitionKeyProcedure = DefinitionsHelper.GetPropertiesDefinitionKey<Procedure>();
            // Procedures get the associated-table and audit-procedure-type properties.
            definition = new PropertiesDefinition(definitionKeyProcedure);
            definition.Add(AssociatedTableProperty.PropertyDefinition);
            definition.Add(AuditProcedureTypeProperty.PropertyDefinition);
            AddPropertiesDefinition(definitionKeyProcedure, definition);

            // Transaction Attribute properties
            string definitionKeyTransactionAttribute = DefinitionsHelper.GetPropertiesDefinitionKey<TransactionAttributeProperties>();
            // Attribute-level audit flags are keyed by TransactionAttributeProperties, not by
            // Transaction.
            definition = new PropertiesDefinition(definitionKeyTransactionAttribute);
            definition.Add(AuditAttributeProperty.PropertyDefinition);
            AddPropertiesDefinition(definitionKeyTransactionAttribute, definition);

            // WebPanel properties
            string definitionKeyWebPanel = DefinitionsHelper.GetPropertiesDefinitionKey<WebPanel>();
            AddPropertiesDefinition(definitionKeyWebPanel, definition);

            // Add versioning properties
            Language.Versioning.Instance.DefineVersionProperties(this);
        }

        /// <summary>
        /// Returns true when the batch protection check reports an enforced license, with
        /// remainingDays read through the same handle. Otherwise it returns false with the helper's
        /// error description and remainingDays left at 0. CloseProtBatch runs on both paths, so
        /// every start is paired with a close.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckAuthorization(out Int32 remainingDays, out string errorDescription)
        {
            //Set default values
            errorDescription = string.Empty;
            remainingDays = 0;
            AuditHelperPol.InicializeHelperPol();
            bool authorized = false;
            byte nRunHandler;
            // A zero result selects the error branch. Any other value counts as authorized.
            Int32 licenseToEnforce = AuditHelperPol.StartProtBatch(224, 23, 1, out nRunHandler);
            //Check copy
            if (licenseToEnforce == 0)
            {
                errorDescription = (string)AuditHelperPol.GetErrorDescription();
            }
            else
            {
                remainingDays = AuditHelperPol.GetRemaindDaysBatch(nRunHandler);
                authorized = true;
            }
            AuditHelperPol.CloseProtBatch(nRunHandler);
            return authorized;
        }

        /// <summary>
        /// Adds user-facing messages to the batch check. A paid license authorizes and warns when 0
        /// to 5 days remain. Otherwise a free license authorizes only up to 5 transactions. With
        /// neither, the message also carries the helper's error text. For example, 3 remaining days
        /// gives the formatted three-day warning, and 10 leaves the message null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckAuthorization(int transactionsToAudit, out string unAuthorizedMessage)
        {
            bool result;
            string errorDescription;
            Int32 remainingDays;
            // Null means nothing was reported. On the paid path it stays null when more than 5
            // days remain.
            unAuthorizedMessage = null;
            result = CheckAuthorization(out remainingDays, out errorDescription);
            if (result)
            {
                if (remainingDays == 0)
                {
                    unAuthorizedMessage = "K2B Audit licence expires tomorrow.";
                }
                else if (remainingDays == 1)
                {
                    unAuthorizedMessage = "K2B Audit licence is about to expire in one day.";
                }
                else if (remainingDays > 1 && remainingDays <= 5)
                {
                    unAuthorizedMessage = string.Format("{0} licence is about to expire in {1} days.", "K2B Audit", remainingDays);
                }

                // The licensed path writes only warnings, and the result stays true.
                if (unAuthorizedMessage != null)
                {
                    TALTALINOutput.Warning(unAuthorizedMessage, null);
                }
            }
            else
            {
                // Free license
                if (CheckFreeAuthorization())
                {
                    // At exactly 5 transactions the free edition still authorizes. At 6 or more
                    // the result stays false and an error is logged.
                    if (transactionsToAudit > 5)
                    {
                        unAuthorizedMessage = "K2B Audit free edition license limit was exceeded. At most 5 transactions can be audited. Select Authorize K2B Audit from the K2B Audit menu.";
                        TALTALINOutput.Error(unAuthorizedMessage, null);
                    }
                    else
                    {
                        result = true;
                    }
                }
                else
                {
                    unAuthorizedMessage = "A license is required to use K2B Audit. Select Authorize K2B Audit from the K2B Audit menu.";
                    TALTALINOutput.Error(unAuthorizedMessage, null);
                    // The returned message gets a blank line and then the error text. The output
                    // pane receives that error text as a separate message.
                    unAuthorizedMessage += Environment.NewLine;
                    unAuthorizedMessage += Environment.NewLine;
                    unAuthorizedMessage += "Error returned was:" + errorDescription + ".";
                    TALTALINOutput.Message("Error returned was:" + errorDescription + ".", null);
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the non-batch protection calls. Authorization needs a nonzero start result, at
        /// least one copy and zero or more remaining days. CloseProtection runs even when the start
        /// call returned zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckFreeAuthorization()
        {
            AuditHelperPol.InicializeHelperPol();
            bool authorized = false;
            if (AuditHelperPol.StartProtection(227, 10) != 0)
            {
                Int32 result = AuditHelperPol.GetCopies();
                Int32 licenseToEnforce = AuditHelperPol.GetRemainingDays();
                if (result >= 1 && licenseToEnforce >= 0)
                {
                    authorized = true;
                }
            }
            AuditHelperPol.CloseProtection();
            return authorized;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadObjectTypes()
        {
            // A failure to register the settings type is logged against the current model instead
            // of being thrown, so Initialize still goes on to load the audit properties.
            try
            {
                AddObjectType<Jalnora.TALTALINAudit.Entities.Settings>();
            }
            catch (Exception e)
            {
                ErrorHandler.ExceptionToAllLogs(e, Context.Model);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [EventSubscription("event://KnowledgeBase/BeforeSaveKBObject")]
        private void OnBeforeSaveKBObject(object sender, KBObjectEventArgs args)
        {
            // Only transactions whose audit property is set are validated. A failed check raises
            // ValidationException with the collected messages out of this before-save handler.
            if (args.KBObject is Transaction && HasAuditProperty.Instance.GetValue(args.KBObject))
            {
                OutputMessages outputMessages = new OutputMessages();
                if (!ConditionsHelper.Validate(args.KBObject as Transaction, outputMessages))
                {
                    throw new ValidationException("Validation error in " + args.KBObject.Name + ".", outputMessages);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Environment_Opened(KBModel Model)
        {
            // Migration and upgrade both run only under MSBuild. If migration is needed but the
            // designer version can't be parsed or is below the minimum, the method writes the
            // message text and returns without attempting an upgrade.
            Jalnora.TALTALINAudit.Entities.Settings settings = Jalnora.TALTALINAudit.Entities.Settings.Instance;
            if (settings.NeedsMigration && LanviRa.Utils.Context.IsRunningMsBuild)
            {
                // The versions are compared part by part, as the UI's migration prompt does, so
                // "13.10" passes against "13.1" and "9.0" does not.
                if (Version.TryParse(Context.ObjectDesignerPackage.Version, out Version version) && version >= new Version(Constants.LanviRaMinimumVersion))
                {
                    settings.Migrate();
                }
                else
                {
                    // With a three-line message, line one is written as an Error and then all
                    // three lines as Messages, so the first line appears twice.
                    bool firstLine = true;
                    foreach (string messageLine in Constants.WrongLanviRaVersionMessageText.Split('\n'))
                    {
                        if (firstLine)
                        {
                            firstLine = false;
                            TALTALINOutput.Error(messageLine, null);
                        }
                        TALTALINOutput.Message(messageLine, null);
                    }
                    return;
                }
            }

            // Reached after a successful migration or when none was needed. The upgrade runs only
            // if the settings still report NeedsUpgrade.
            if (settings.NeedsUpgrade && LanviRa.Utils.Context.IsRunningMsBuild)
            {
                Upgrade.Do(Model);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Environment_Closed(KBModel Model)
        {
        }
    }
}
