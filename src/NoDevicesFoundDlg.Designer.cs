using System.ComponentModel;
using System.Windows.Forms;

namespace SerialServerManager
{
    partial class NoDevicesFoundDlg
    {
        private IContainer components = null;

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
            this.OkButton = new Button();
            this.TitleRichTextBox = new RichTextBox();
            this.MessageRichTextBox = new RichTextBox();
            this.SuspendLayout();
            // 
            // OkButton
            // 
            this.OkButton.DialogResult = DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(125, 157);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 0;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // TitleRichTextBox
            // 
            this.TitleRichTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
            this.TitleRichTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.TitleRichTextBox.BorderStyle = BorderStyle.None;
            this.TitleRichTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.TitleRichTextBox.Location = new System.Drawing.Point(12, 8);
            this.TitleRichTextBox.Name = "TitleRichTextBox";
            this.TitleRichTextBox.Size = new System.Drawing.Size(287, 39);
            this.TitleRichTextBox.TabIndex = 2;
            this.TitleRichTextBox.Text = "";
            // 
            // MessageRichTextBox
            // 
            this.MessageRichTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.MessageRichTextBox.BorderStyle = BorderStyle.None;
            this.MessageRichTextBox.Location = new System.Drawing.Point(12, 53);
            this.MessageRichTextBox.Name = "MessageRichTextBox";
            this.MessageRichTextBox.Size = new System.Drawing.Size(287, 96);
            this.MessageRichTextBox.TabIndex = 3;
            this.MessageRichTextBox.Text = "";
            // 
            // NoDevicesFoundDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(311, 192);
            this.Controls.Add(this.MessageRichTextBox);
            this.Controls.Add(this.TitleRichTextBox);
            this.Controls.Add(this.OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NoDevicesFoundDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        #endregion

        private Button OkButton;
        private RichTextBox TitleRichTextBox;
        private RichTextBox MessageRichTextBox;
    }
}
