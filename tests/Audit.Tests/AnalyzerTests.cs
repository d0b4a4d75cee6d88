/*
 * Tests the analyzer knowledge base created beside an audited one, and the DeleteEnvironment task.
 * Creation is run both as a task and as a UI command, and is checked through the analyzer's
 * directory, its role, the settings that link the two knowledge bases, its data store server and
 * one imported web panel. A host without the TALTALINAudit data store must log an error and leave
 * the link unset. Deletion is checked through the environments left and the output lines.
 */
using System.IO;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.TALTALIN.Packages.Audit;
using Xunit;
using Settings = Jalnora.TALTALINAudit.Entities.Settings;

namespace Audit.Tests
{
    /// <summary>The analyzer knowledge base created beside an audited one, and deleting an environment.</summary>
    public class AnalyzerTests
    {
        /// <summary>
        /// Cast so the tests can read the Lines the output service holds.
        /// </summary>
        static OutputService Output => (OutputService)CommonServices.Output;

        [Theory]
        [InlineData("task:CreateAnalyzerKnowledgeBase")]
        [InlineData("command:AuditAnalyzerKB")]
        public void TheAnalyzerIsCreatedBesideTheAuditedKnowledgeBaseWithItsRoleFoldersSettingsAndObjects(string action)
        {
            var host = TriggerTests.Run("PostgreSQL", "sampledb", action);
            KnowledgeBase analyzer = KnowledgeBase.Current;
            Settings analyzerSettings = Settings.Get(analyzer.DesignModel);

            // The analyzer goes in the audited knowledge base's parent directory, under the name
            // SampleKBAnalyzer.
            Assert.Equal(Path.Combine(Path.GetDirectoryName(host.KB.Location), "SampleKBAnalyzer"), analyzer.Location);
            Assert.Equal(AuditKnowledgebaseRole.Analyzer, KnowledgeBaseRoleProperty.Instance.GetValue(analyzerSettings));
            Assert.Equal(host.KB.Location, AuditedKbDirectoryProperty.Instance.GetStringValue(analyzerSettings));
            // The link runs both ways: the analyzer records the audited directory, and the audited
            // settings record the analyzer's.
            Assert.Equal(analyzer.Location, AuditAnalyzerKbDirectoryProperty.Instance.GetStringValue(Settings.Get(host.KB.DesignModel)));
            Assert.Equal("localhost", LanviRa.Utils.KnowledgeBase.GetDefaultDataStore(analyzer.DesignModel).Properties.GetPropertyValue<string>("CS_SERVER"));
            Assert.NotNull(KBObject.Get(analyzer.DesignModel, ObjClass.WebPanel, new QualifiedName("K2BAuditAnalyzer.UI.Home")));
        }

        [Fact]
        public void WithoutTheAuditDataStoreTheAnalyzerIsNotCreated()
        {
            var host = RunHostTests.Start(RunHostTests.WithoutAuditDataStore, "task:CreateAnalyzerKnowledgeBase");

            Assert.Contains("error: Could not find 'TALTALINAudit' datastore", Output.Lines);
            Assert.Null(AuditAnalyzerKbDirectoryProperty.Instance.GetStringValue(Settings.Get(host.KB.DesignModel)));
        }

        /// <summary>
        /// Rows: an existing environment is deleted, leaving none; a missing one with
        /// MustExist=true logs an error; a missing one without it keeps the single environment and
        /// prints nothing.
        /// </summary>
        [Theory]
        [InlineData("netpostgresql", null, "Environment netpostgresql deleted.", 0)]
        [InlineData("Nope", "true", "error: Environment Nope does not exist.", 1)]
        [InlineData("Nope", null, null, 1)]
        public void DeleteEnvironmentDeletesTheNamedEnvironmentOnly(string name, string mustExist, string message, int left)
        {
            var host = TriggerTests.Run("PostgreSQL", "sampledb", "task:DeleteEnvironment Name=" + name + (mustExist == null ? "" : " MustExist=" + mustExist));

            Assert.Equal(left, host.KB.ActiveVersion.Environments.Count);
            if (message != null)
                Assert.Contains(message, Output.Lines);
            else
                Assert.DoesNotContain(Output.Lines, l => l.StartsWith("error:") || l.Contains("deleted."));
        }
    }
}
