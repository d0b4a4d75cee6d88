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

        /// <summary>
        /// The start on a copy of the sample knowledge base whose kb.xml text is first changed by
        /// edit (when given): the output is cleared, the host started (the leading arguments that are no
        /// action answer its dialogs, as RunHost's do), and each action ("verb:rest Name=Value ...")
        /// performed, its background jobs waited for.
        /// </summary>
        public static RunHost.Host Start(System.Func<string, string> edit, params string[] actions)
        {
            string folder = SampleKb(), kb = Path.Combine(folder, "kb.xml");
            if (edit != null)
                File.WriteAllText(kb, edit(File.ReadAllText(kb)));
            ((OutputService)CommonServices.Output).Lines.Clear();
            var host = new RunHost.Host();
            host.Start(folder, false, actions.TakeWhile(a => !RunHost.Program.IsAction(a)).ToList());
            foreach (string action in actions.SkipWhile(a => !RunHost.Program.IsAction(a)))
            {
                host.Perform(action.Split(' ')[0], action.Split(' ').Skip(1).ToList());
                host.WaitForJobs();
            }
            return host;
        }

        /// <summary>The kb.xml text without the audit data store.</summary>
        public static string WithoutAuditDataStore(string text) =>
            System.Text.RegularExpressions.Regex.Replace(text, "<DataStore name=\"TALTALINAudit\".*?</DataStore>", "", System.Text.RegularExpressions.RegexOptions.Singleline);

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
