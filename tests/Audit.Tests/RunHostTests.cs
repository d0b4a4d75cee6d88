using System.IO;
using System.Linq;
using Jalnora.Architecture.Common.Services;
using Jalnora.TALTALIN.Packages.Audit;
using Xunit;

namespace Audit.Tests
{
    /// <summary>The start, in-process: the sample knowledge base with the packages loaded as the host does.</summary>
    public class RunHostTests
    {
        /// <summary>A copy of the sample knowledge base, so a run does not write into the repository.</summary>
        public static string SampleKb()
        {
            string folder = Path.Combine(Path.GetTempPath(), "audit-tests", "SampleKB-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string source = Path.Combine(Path.GetDirectoryName(typeof(RunHostTests).Assembly.Location), "SampleKB", "kb.xml");
            File.Copy(source, Path.Combine(folder, "kb.xml"));
            return folder;
        }

        [Fact]
        public void ATaskOnTheSampleKnowledgeBaseSetsTheSettingsAndPrintsItsOutput()
        {
            var host = new RunHost.Host();
            host.Start(SampleKb());
            var output = (OutputService)CommonServices.Output;

            host.Perform("task:ExecuteAuditedDbInitializationScript", new[] { "Value=true" });
            host.WaitForJobs();

            Assert.Contains("Working on Knowledge base \"" + host.KB.Location + "\"", output.Lines);
            Assert.True(ExecuteAuditedDbInitializationScriptProperty.Instance.GetValue(Jalnora.TALTALINAudit.Entities.Settings.Get(host.KB.DesignModel)));
        }
    }
}
