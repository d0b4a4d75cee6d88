/*
 * Tests the audit impact analysis as the host's build, analysis and copy-model steps and its UI
 * commands drive it. The sample knowledge base is started either as it is or with its target
 * model's audit settings removed. A build on the unaudited one takes the create path and warns
 * that the analyzer is missing. With both models audited, the licence stub refuses the analysis. A
 * fired AfterImpactAnalysis event followed by model copies checks when the activity-log database
 * is set up.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.TALTALIN.Packages.Audit;
using Microsoft.Practices.CompositeUI.EventBroker;
using Xunit;

namespace Audit.Tests
{
    /// <summary>Impact analysis of the audited tables, from the host's build, analysis and copy events and the UI commands.</summary>
    public class ImpactAnalysisTests
    {
        static OutputService Output => (OutputService)CommonServices.Output;

        /// <summary>The sample knowledge base, or, unaudited, with a target model that has no audit settings yet.</summary>
        static RunHost.Host Start(bool targetAudited, params string[] actions) => RunHostTests.Start(targetAudited ? (System.Func<string, string>)null : text =>
        {
            // Only the text from the first <Environment onward is changed, so any settings before
            // it are kept.
            int environment = text.IndexOf("<Environment");
            // Singleline lets .*? cross line breaks, and the lazy match stops at the nearest
            // </Settings>, so each such element is removed on its own.
            return text.Substring(0, environment) + Regex.Replace(text.Substring(environment), "<Settings name=\"Settings\">.*?</Settings>", "", RegexOptions.Singleline);
        }, actions);

        [Fact]
        public void ABuildOnAKnowledgeBaseWhoseTargetIsNotAuditedTakesTheCreatePath()
        {
            Start(false, "build");

            Assert.Contains(Output.Lines, l => l.Contains("TALTALIN Audit create triggers ended successfully"));
            Assert.Contains(Output.Lines, l => l.StartsWith("warning: Cannot run TALTALINAudit.CreateAuditTriggersMain Procedure yet. The Analyzer Knowledge Base does not exist"));
        }

        [Fact]
        public void AFailedBuildDoesNotRunTheGeneratedCodeAndTheNextAnalysisStartsClean()
        {
            // Two create messages and no Cannot run warning show that the failed build ran no
            // generated code and left nothing to block the next analysis.
            Start(false, "build:fail", "impact");

            Assert.Equal(2, Output.Lines.Count(l => l.Contains("TALTALIN Audit create triggers ended successfully")));
            Assert.DoesNotContain(Output.Lines, l => l.Contains("Cannot run"));
        }

        [Theory]
        [InlineData("build")]
        [InlineData("command:ImpactAuditTriggers")]
        [InlineData("command:OBDAVEL_ImpactAnalysis ModuleCtl=Audit.Reorg")]
        public void WithBothModelsAuditedTheLicenceRefusesTheAnalysis(string action)
        {
            // The licence stub always refuses, so each action must log the start line and the
            // licence error and create no reorganization procedure; only the Reorg command leaves
            // the Audit.Reorg module.
            var host = Start(true, action);

            Assert.Contains("========== Analyze changes in K2B Audit definitions from 'NETPostgreSQL' to 'SampleKB' started ==========", Output.Lines);
            Assert.Contains(Output.Lines, l => l.StartsWith("error: A license is required to use K2B Audit.") && l.Contains("Error returned was:No licence server"));
            Assert.Null(LanviRa.Utils.CommonObjects.ReorganizationProc.Get(host.KB.DesignModel));
            Assert.Equal(action.Contains("Reorg"), Module.Get(host.KB.DesignModel, new QualifiedName("Audit.Reorg")) != null);
        }

        /// <summary>
        /// Setup needs differing objects without redundancy, the activity-log role Analyzer or
        /// AllRoles, and the table K2BTLogEnt in any letter case; each false row breaks one of
        /// these.
        /// </summary>
        [Theory]
        [InlineData(AnalysisResult.ObjectsDifferWithoutRedundancy, ActivityLogKnowledgebaseRole.Analyzer, "K2BTLogEnt", true)]
        [InlineData(AnalysisResult.ObjectsDifferWithoutRedundancy, ActivityLogKnowledgebaseRole.AllRoles, "k2btlogent", true)]
        [InlineData(AnalysisResult.ObjectsDifferWithRedundancy, ActivityLogKnowledgebaseRole.Analyzer, "K2BTLogEnt", false)]
        [InlineData(AnalysisResult.ObjectsDifferWithoutRedundancy, ActivityLogKnowledgebaseRole.Logged, "K2BTLogEnt", false)]
        [InlineData(AnalysisResult.ObjectsDifferWithoutRedundancy, ActivityLogKnowledgebaseRole.Analyzer, "Customer", false)]
        public void ACopyOfTheModelAfterAnAnalysisSetsUpTheActivityLogDatabaseOnlyWhenAllThreeConditionsHold(AnalysisResult result, ActivityLogKnowledgebaseRole role, string table, bool setUp)
        {
            var host = Start(true);
            ActivityLogKbRoleProperty.SetValueSilent(role);
            EventBroker.Instance.Fire("event://Genexus/AfterImpactAnalysis", host, new ImpactAnalysisEventArgs(host.KB, result, new[] { new ImpactAnalysisResult(table, false) }));

            // Two copies are made, but the expected count stays at most one, so the setup must not
            // repeat on the second copy.
            host.Perform("copymodel", new string[0]);
            host.Perform("copymodel", new string[0]);

            Assert.Equal(setUp ? 1 : 0, Output.Lines.Count(l => l.Contains("Activity Log Database setup started")));
        }
    }
}
