/*
 * Drives ImpactAnalysisForm directly in the test process. One test checks that confirming a module
 * name with an empty part is refused and that a dotted name is accepted. The other checks that a
 * form reopens at the bounds of the form last closed.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Jalnora.TALTALIN.Packages.Audit.UI;
using Xunit;

namespace Audit.Tests
{
    /// <summary>The UI package's form.</summary>
    public class UITests
    {
        [Fact]
        public void TheImpactAnalysisFormRejectsAnEmptyModulePartAndAcceptsAQualifiedName()
        {
            using (var form = new ImpactAnalysisForm { Description = "Changes", ModuleName = "a..b" })
            {
                form.Show();
                var confirm = (Button)form.Controls["ConfirmCtl"];
                // The rejection shows a message box; it is closed as soon as it opens.
                var closer = new System.Windows.Forms.Timer { Interval = 50 };
                // The modal message box keeps pumping messages, so this tick still fires and
                // closes every form other than the one under test. The list is copied first
                // because closing a form changes Application.OpenForms while it is being
                // enumerated.
                closer.Tick += (s, e) => { foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList()) open.Close(); };
                closer.Start();
                confirm.PerformClick();
                closer.Stop();
                // DialogResult stays None and the typed name is kept, so the form remains open for
                // the user to correct it.
                Assert.Equal(DialogResult.None, form.DialogResult);
                Assert.Equal("a..b", form.ModuleName);

                form.Controls["ModuleCtl"].Text = "Audit.Reorg";
                confirm.PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal("Audit.Reorg", form.ModuleName);
            }
        }

        /// <summary>Made resizable, as a fixed dialog keeps its designed size.</summary>
        [Fact]
        public void TheFormComesBackAtTheSizeAndPlaceItWasClosedAt()
        {
            var bounds = new Rectangle(60, 50, 500, 300);
            var closed = new ImpactAnalysisForm { FormBorderStyle = FormBorderStyle.Sizable };
            closed.Show();
            closed.Bounds = bounds;
            closed.Close();

            using (var form = new ImpactAnalysisForm { FormBorderStyle = FormBorderStyle.Sizable })
            {
                form.Show();
                Assert.Equal(bounds, form.Bounds);
            }
        }
    }
}
