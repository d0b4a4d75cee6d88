/*
 * Shows a description and asks for a dot-separated module name, checking each segment before
 * accepting it. OnLoad copies Description and ModuleName into the controls. Confirm sets OK first
 * and then validates, and ModuleName is written back only when every segment passes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LanviRa.Utils.UI;
using Jalnora.Udm.Framework;

namespace Jalnora.TALTALIN.Packages.Audit.UI
{
	public partial class ImpactAnalysisForm : K2BForm
	{
		protected override void OnLoad(EventArgs e)
		{
			this.DescriptionCtl.Text = this.Description;
			this.ModuleCtl.Text = this.ModuleName;
			base.OnLoad(e);
		}

		private void ConfirmCtl_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;

			// "Core.Audit" splits into "Core" and "Audit". Empty text gives one empty segment, and
			// "a..b" gives an empty middle one, and the regex checks these too.
			string[] fileParts = this.ModuleCtl.Text.Split('.');
			foreach (string part in fileParts)
			{
				if (!Entity.MatchesNameRegEx(part))
				{
					MessageBox.Show("'" + part + "' is not a valid module name. Please fix and submit again.", String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Resetting to None after setting OK keeps a modal dialog open so the user can
					// correct the name.
					this.DialogResult = DialogResult.None;
					return;
				}
			}

			if (this.DialogResult != DialogResult.OK)
				return;

			this.ModuleName = this.ModuleCtl.Text;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.ModuleCtl = new System.Windows.Forms.TextBox();
			this.DescriptionCtl = new System.Windows.Forms.Label();
			this.CancelCtl = new System.Windows.Forms.Button();
			this.ConfirmCtl = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(7, 41);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(355, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Type the name of the folder where the reorganization code must be stored";
			// 
			// ModuleCtl
			// 
			this.ModuleCtl.Location = new System.Drawing.Point(7, 58);
			this.ModuleCtl.Name = "ModuleCtl";
			this.ModuleCtl.Size = new System.Drawing.Size(355, 20);
			this.ModuleCtl.TabIndex = 1;
			// 
			// DescriptionCtl
			// 
			this.DescriptionCtl.AutoSize = true;
			this.DescriptionCtl.Location = new System.Drawing.Point(7, 9);
			this.DescriptionCtl.MaximumSize = new System.Drawing.Size(350, 0);
			this.DescriptionCtl.MinimumSize = new System.Drawing.Size(350, 0);
			this.DescriptionCtl.Name = "DescriptionCtl";
			this.DescriptionCtl.Size = new System.Drawing.Size(350, 13);
			this.DescriptionCtl.TabIndex = 14;
			this.DescriptionCtl.Text = "Description";
			// 
			// CancelCtl
			// 
			this.CancelCtl.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelCtl.Location = new System.Drawing.Point(287, 99);
			this.CancelCtl.Name = "CancelCtl";
			this.CancelCtl.Size = new System.Drawing.Size(75, 23);
			this.CancelCtl.TabIndex = 13;
			this.CancelCtl.Text = "Cancel";
			this.CancelCtl.UseVisualStyleBackColor = true;
			// 
			// ConfirmCtl
			// 
			this.ConfirmCtl.Location = new System.Drawing.Point(206, 99);
			this.ConfirmCtl.Name = "ConfirmCtl";
			this.ConfirmCtl.Size = new System.Drawing.Size(75, 23);
			this.ConfirmCtl.TabIndex = 12;
			this.ConfirmCtl.Text = "Confirm";
			this.ConfirmCtl.UseVisualStyleBackColor = true;
			this.ConfirmCtl.Click += new System.EventHandler(this.ConfirmCtl_Click);
			// 
			// ImpactAnalysisForm
			// 
			this.AcceptButton = this.ConfirmCtl;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelCtl;
			this.ClientSize = new System.Drawing.Size(368, 125);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Controls.Add(this.DescriptionCtl);
			this.Controls.Add(this.CancelCtl);
			this.Controls.Add(this.ConfirmCtl);
			this.Controls.Add(this.ModuleCtl);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "ImpactAnalysisForm";
			this.ShowInTaskbar = false;
			this.Text = "K2B Audit impact analysis";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label DescriptionCtl;
	}
}
