using System;
using System.IO;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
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

            Assert.Equal(new[] { "K2BAuditEntityTab.xpz", "DataViewsToAnalyzer-EntityTab.xpz" }, LanviRa.Utils.Context.TALTALINAuditEntityTabExports().Select(Path.GetFileName));

            foreach (string name in new[] { "K2BAuditGetAttributeIdFromGUID", "K2BAuditGetEntityIdFromTrnName" })
                new Procedure(model) { Name = name }.Save();
            new WebPanel(model) { Name = "HAuditQueryAttributeComponent", Module = LanviRa.Utils.KBObjectUtils.CreateModules("K2BAuditAnalyzer", model) }.Save();
            new WebPanel(model) { Name = "K2BAuditHistory" }.Save();
            Assert.Equal(new[] { "DataViewsToAnalyzer-EntityTab.xpz" }, LanviRa.Utils.Context.TALTALINAuditEntityTabExports().Select(Path.GetFileName));

            foreach (string name in new[] { "AuditUserDataView", "AuditEntryDetailDataView", "AuditEntryDataView", "AuditTenantDataView" })
                new DataView(model) { Name = name }.Save();
            Assert.Empty(LanviRa.Utils.Context.TALTALINAuditEntityTabExports());
        }

        [Fact]
        public void TheScriptsFolderCommandOpensTheAuditScriptsFolder()
        {
            var host = TriggerTests.Run("PostgreSQL", "sampledb");
            var console = new StringWriter();
            TextWriter previous = Console.Out;
            Console.SetOut(console);
            try { host.Perform("command:ExploreAuditSQLScriptDirectory", new string[0]); }
            finally { Console.SetOut(previous); }

            string folder = Path.Combine(host.KB.Location, "NETPostgreSQL", "web", "AuditScripts");
            Assert.Contains("open folder: " + folder, console.ToString());
            Assert.True(Directory.Exists(folder));
        }
    }
}
