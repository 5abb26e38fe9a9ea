namespace SerialServerManager
{
    partial class DiagnosticDlg
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.rtbDiagnostic = new System.Windows.Forms.RichTextBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rtbDiagnostic
            // 
            this.rtbDiagnostic.BackColor = System.Drawing.SystemColors.Window;
            this.rtbDiagnostic.Location = new System.Drawing.Point(12, 12);
            this.rtbDiagnostic.Name = "rtbDiagnostic";
            this.rtbDiagnostic.ReadOnly = true;
            this.rtbDiagnostic.Size = new System.Drawing.Size(400, 260);
            this.rtbDiagnostic.TabIndex = 0;
            this.rtbDiagnostic.Text = "";
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(337, 280);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // DiagnosticDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 315);
            this.Controls.Add(this.rtbDiagnostic);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DiagnosticDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.RichTextBox rtbDiagnostic;
        private System.Windows.Forms.Button btnClose;
    }
}
