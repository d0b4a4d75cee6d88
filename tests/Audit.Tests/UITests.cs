using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.TALTALIN.Packages.Audit.UI;
using LanviRa.Utils;
using Xunit;
using Threading = LanviRa.Utils.Threading;

namespace Audit.Tests
{
    /// <summary>The UI package as the host loads it, and its form.</summary>
    public class UITests
    {
        [Fact]
        public void TheCreateAuditTriggersCommandReachesTheTriggerGeneration()
        {
            new Jalnora.TALTALIN.Packages.Audit.Package().Initialize(null);
            new Package().Initialize(null);
            var kb = TestKb.Create();
            Context.ChangeCurrentModel(kb.DesignModel);
            var output = (OutputService)CommonServices.Output;

            Assert.True(UIServices.CommandDispatcher.Dispatch(CommandKeys.CreateAuditTriggers));
            for (int i = 0; i < 100 && Threading.IsWorking; i++)
                Thread.Sleep(100);

            Assert.Contains("========== Audited Knowledge Base initialization started ==========", output.Lines);
        }

        [Fact]
        public void TheImpactAnalysisFormRejectsAnEmptyModulePartAndAcceptsAQualifiedName()
        {
            using (var form = new ImpactAnalysisForm { Description = "Changes", ModuleName = "a..b" })
            {
                form.Show();
                var confirm = (Button)form.Controls["ConfirmCtl"];
                // The rejection shows a message box; it is closed as soon as it opens.
                var closer = new System.Windows.Forms.Timer { Interval = 50 };
                closer.Tick += (s, e) => { foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList()) open.Close(); };
                closer.Start();
                confirm.PerformClick();
                closer.Stop();
                Assert.Equal(DialogResult.None, form.DialogResult);
                Assert.Equal("a..b", form.ModuleName);

                form.Controls["ModuleCtl"].Text = "Audit.Reorg";
                confirm.PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal("Audit.Reorg", form.ModuleName);
            }
        }
    }
}
