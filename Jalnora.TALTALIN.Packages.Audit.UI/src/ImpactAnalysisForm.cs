/*
 * Dialog that asks for a dotted module name under a caller-supplied description. The caller sets
 * Description and ModuleName before showing it, OnLoad copies both into the controls, and Confirm
 * checks each dot-separated segment with Entity.MatchesNameRegEx, storing the text in ModuleName
 * only when every segment passes.
 */
using System;
using LanviRa.Utils.UI;
using Jalnora.Udm.Framework;

namespace Jalnora.TALTALIN.Packages.Audit.UI
{
    public partial class ImpactAnalysisForm : TALTALINForm
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>What is analyzed, shown above the module name.</summary>
        public string Description { get; set; }

        /// <summary>The module the reorganization code goes to; set when the user confirms a valid name.</summary>
        public string ModuleName { get; set; }

        public ImpactAnalysisForm()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            // Done at load rather than in the constructor, so values assigned before showing
            // appear.
            DescriptionCtl.Text = Description;
            ModuleCtl.Text = ModuleName;
            base.OnLoad(e);
        }

        private void ConfirmCtl_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            // "a.b" yields segments "a" and "b"; empty text yields one empty segment, checked like
            // any other.
            string[] parts = ModuleCtl.Text.Split(new char[] { '.' });
            foreach (string item in parts)
                if (!Entity.MatchesNameRegEx(item))
                {
                    System.Windows.Forms.MessageBox.Show("'" + item + "' is not a valid module name. Please fix and submit again.", string.Empty, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    // None keeps the dialog open so the user can correct the name and confirm
                    // again.
                    DialogResult = System.Windows.Forms.DialogResult.None;
                    return;
                }
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
                ModuleName = ModuleCtl.Text;
        }
    }
}
