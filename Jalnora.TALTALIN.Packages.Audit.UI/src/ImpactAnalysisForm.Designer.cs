namespace Jalnora.TALTALIN.Packages.Audit.UI
{
    partial class ImpactAnalysisForm
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.ModuleCtl = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ConfirmCtl = new System.Windows.Forms.Button();
            this.CancelCtl = new System.Windows.Forms.Button();
            this.DescriptionCtl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // ModuleCtl
            // 
            this.ModuleCtl.Location = new System.Drawing.Point(7, 58);
            this.ModuleCtl.Name = "ModuleCtl";
            this.ModuleCtl.Size = new System.Drawing.Size(355, 20);
            this.ModuleCtl.TabIndex = 1;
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
            // ImpactAnalysisForm
            // 
            this.AcceptButton = this.ConfirmCtl;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelCtl;
            this.ClientSize = new System.Drawing.Size(368, 125);
            this.Controls.Add(this.DescriptionCtl);
            this.Controls.Add(this.CancelCtl);
            this.Controls.Add(this.ConfirmCtl);
            this.Controls.Add(this.ModuleCtl);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImpactAnalysisForm";
            this.ShowInTaskbar = false;
            this.Text = "TALTALIN Audit impact analysis";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private new System.Windows.Forms.TextBox ModuleCtl;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button ConfirmCtl;
        private System.Windows.Forms.Button CancelCtl;
        private System.Windows.Forms.Label DescriptionCtl;
    }
}
