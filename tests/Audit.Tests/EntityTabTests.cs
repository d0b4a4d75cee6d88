/*
 * Tests the entity-tab export list offered to other packages, and the command that opens the audit
 * scripts folder. The list names the export files whose objects are not yet in the model, and
 * importing them in order shortens it from the front.
 */
using System;
using System.IO;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.TALTALIN.Packages.Audit;
using Xunit;

namespace Audit.Tests
{
    /// <summary>The entity-tab exports the library lists for other packages, and the scripts folder command.</summary>
    public class EntityTabTests
    {
        [Fact]
        public void TheExportsAreListedWhileTheirObjectsAreMissing()
        {
            var host = TriggerTests.Run("PostgreSQL", "sampledb");
            KBModel model = host.KB.DesignModel;

            string[] exports = LanviRa.Utils.Context.TALTALINAuditEntityTabExports().ToArray();
            Assert.Equal(new[] { "K2BAuditEntityTab.xpz", "DataViewsToAnalyzer-EntityTab.xpz" }, exports.Select(Path.GetFileName));

            // Each listed file ships, and importing it brings in its objects: it leaves the list.
            for (int i = 0; i < exports.Length; i++)
            {
                Assert.True(File.Exists(exports[i]), exports[i]);
                Jalnora.Architecture.Common.Services.BLServices.KnowledgeManager.Import(model, exports[i], LanviRa.Utils.ImportExport.DefaultImportOptions);
                // After the file at position i is imported, the list must hold exactly the files
                // after it, so each import removes only its own entry.
                Assert.Equal(exports.Skip(i + 1), LanviRa.Utils.Context.TALTALINAuditEntityTabExports());
            }
        }

        [Fact]
        public void TheScriptsFolderCommandOpensTheAuditScriptsFolder()
        {
            var host = TriggerTests.Run("PostgreSQL", "sampledb");
            var console = new StringWriter();
            TextWriter previous = Console.Out;
            // Console output is captured to find the open folder line, and restored in finally so
            // that later tests write to the real console.
            Console.SetOut(console);
            try { host.Perform("command:ExploreAuditSQLScriptDirectory", new string[0]); }
            finally { Console.SetOut(previous); }

            // Expected in the NETPostgreSQL environment's web/AuditScripts folder under the
            // knowledge base; the command must also leave that folder existing.
            string folder = Path.Combine(host.KB.Location, "NETPostgreSQL", "web", "AuditScripts");
            Assert.Contains("open folder: " + folder, console.ToString());
            Assert.True(Directory.Exists(folder));
        }
    }
}
