namespace SerialServerManager
{
    public partial class UpgradeDlg : System.Windows.Forms.Form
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
        private void InitializeComponent() {

            components = new System.ComponentModel.Container();
            this.labelSerialServer = new System.Windows.Forms.Label();
            this.SerialServerComboBox = new System.Windows.Forms.ComboBox();
            this.labelFirmwareFile = new System.Windows.Forms.Label();
            this.FirmwareFileComboBox = new System.Windows.Forms.ComboBox();
            this.labelFirmwareDescription = new System.Windows.Forms.Label();
            this.FirmwareDescriptionRichTextBox = new System.Windows.Forms.RichTextBox();
            this.labelProgress = new System.Windows.Forms.Label();
            this.ProgressRichTextBox = new System.Windows.Forms.RichTextBox();
            this.UpdateProgressBar = new System.Windows.Forms.ProgressBar();
            this.InternetButton = new System.Windows.Forms.Button();
            this.BrowseButton = new System.Windows.Forms.Button();
            this.CloseButton = new System.Windows.Forms.Button();
            this.UpgradeButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // labelSerialServer
            // 
            this.labelSerialServer.AutoSize = true;
            this.labelSerialServer.Location = new System.Drawing.Point(3, 2);
            this.labelSerialServer.Name = "labelSerialServer";
            this.labelSerialServer.Size = new System.Drawing.Size(240, 13);
            this.labelSerialServer.TabIndex = 0;
            this.labelSerialServer.Text = "I want to change the firmware of this serial server:";
            // 
            // SerialServerComboBox
            // 
            this.SerialServerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SerialServerComboBox.FormattingEnabled = true;
            this.SerialServerComboBox.Location = new System.Drawing.Point(6, 18);
            this.SerialServerComboBox.Name = "SerialServerComboBox";
            this.SerialServerComboBox.Size = new System.Drawing.Size(327, 21);
            this.SerialServerComboBox.TabIndex = 1;
            this.SerialServerComboBox.SelectedIndexChanged += new System.EventHandler(this.SerialServerComboBox_SelectedIndexChanged);
            // 
            // labelFirmwareFile
            // 
            this.labelFirmwareFile.AutoSize = true;
            this.labelFirmwareFile.Location = new System.Drawing.Point(3, 41);
            this.labelFirmwareFile.Name = "labelFirmwareFile";
            this.labelFirmwareFile.Size = new System.Drawing.Size(269, 13);
            this.labelFirmwareFile.TabIndex = 2;
            this.labelFirmwareFile.Text = "from firmware version 1.0.0 to the firmware contained in:";
            // 
            // FirmwareFileComboBox
            // 
            this.FirmwareFileComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FirmwareFileComboBox.FormattingEnabled = true;
            this.FirmwareFileComboBox.Location = new System.Drawing.Point(6, 57);
            this.FirmwareFileComboBox.Name = "FirmwareFileComboBox";
            this.FirmwareFileComboBox.Size = new System.Drawing.Size(252, 21);
            this.FirmwareFileComboBox.Sorted = true;
            this.FirmwareFileComboBox.TabIndex = 3;
            this.FirmwareFileComboBox.SelectedIndexChanged += new System.EventHandler(this.FirmwareFileComboBox_SelectedIndexChanged);
            // 
            // labelFirmwareDescription
            // 
            this.labelFirmwareDescription.AutoSize = true;
            this.labelFirmwareDescription.Location = new System.Drawing.Point(2, 80);
            this.labelFirmwareDescription.Name = "labelFirmwareDescription";
            this.labelFirmwareDescription.Size = new System.Drawing.Size(173, 13);
            this.labelFirmwareDescription.TabIndex = 5;
            this.labelFirmwareDescription.Text = "The selected firmware file contains:";
            // 
            // FirmwareDescriptionRichTextBox
            // 
            this.FirmwareDescriptionRichTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.FirmwareDescriptionRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.FirmwareDescriptionRichTextBox.Location = new System.Drawing.Point(6, 97);
            this.FirmwareDescriptionRichTextBox.Name = "FirmwareDescriptionRichTextBox";
            this.FirmwareDescriptionRichTextBox.ReadOnly = true;
            this.FirmwareDescriptionRichTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.FirmwareDescriptionRichTextBox.Size = new System.Drawing.Size(326, 97);
            this.FirmwareDescriptionRichTextBox.TabIndex = 6;
            this.FirmwareDescriptionRichTextBox.Text = "";
            // 
            // labelProgress
            // 
            this.labelProgress.AutoSize = true;
            this.labelProgress.Location = new System.Drawing.Point(2, 196);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new System.Drawing.Size(51, 13);
            this.labelProgress.TabIndex = 7;
            this.labelProgress.Text = "Progress:";
            // 
            // ProgressRichTextBox
            // 
            this.ProgressRichTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.ProgressRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ProgressRichTextBox.Location = new System.Drawing.Point(6, 213);
            this.ProgressRichTextBox.Name = "ProgressRichTextBox";
            this.ProgressRichTextBox.ReadOnly = true;
            this.ProgressRichTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.ProgressRichTextBox.Size = new System.Drawing.Size(326, 97);
            this.ProgressRichTextBox.TabIndex = 8;
            this.ProgressRichTextBox.Text = "";
            // 
            // UpdateProgressBar
            // 
            this.UpdateProgressBar.Location = new System.Drawing.Point(5, 321);
            this.UpdateProgressBar.Name = "UpdateProgressBar";
            this.UpdateProgressBar.Size = new System.Drawing.Size(327, 14);
            this.UpdateProgressBar.TabIndex = 9;
            // 
            // InternetButton
            // 
            this.InternetButton.Location = new System.Drawing.Point(5, 344);
            this.InternetButton.Name = "InternetButton";
            this.InternetButton.Size = new System.Drawing.Size(68, 26);
            this.InternetButton.TabIndex = 10;
            this.InternetButton.Text = "Internet...";
            this.toolTip1.SetToolTip(this.InternetButton, "Check if there is new firmware available on the Internet.");
            this.InternetButton.UseVisualStyleBackColor = true;
            this.InternetButton.Click += new System.EventHandler(this.InternetButton_Click);
            // 
            // BrowseButton
            // 
            this.BrowseButton.Location = new System.Drawing.Point(264, 57);
            this.BrowseButton.Name = "BrowseButton";
            this.BrowseButton.Size = new System.Drawing.Size(68, 21);
            this.BrowseButton.TabIndex = 4;
            this.BrowseButton.Text = "Browse...";
            this.toolTip1.SetToolTip(this.BrowseButton, "Check a folder for new firmware files.");
            this.BrowseButton.UseVisualStyleBackColor = true;
            this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.Location = new System.Drawing.Point(265, 344);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(68, 26);
            this.CloseButton.TabIndex = 12;
            this.CloseButton.Text = "Close";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // UpgradeButton
            // 
            this.UpgradeButton.Location = new System.Drawing.Point(191, 344);
            this.UpgradeButton.Name = "UpgradeButton";
            this.UpgradeButton.Size = new System.Drawing.Size(68, 26);
            this.UpgradeButton.TabIndex = 11;
            this.UpgradeButton.Text = "Upgrade";
            this.toolTip1.SetToolTip(this.UpgradeButton, "Begins the firmware upgrade.");
            this.UpgradeButton.UseVisualStyleBackColor = true;
            this.UpgradeButton.Click += new System.EventHandler(this.UpgradeButton_Click);
            // 
            // UpgradeDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(339, 377);
            this.Controls.Add(this.UpgradeButton);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.BrowseButton);
            this.Controls.Add(this.InternetButton);
            this.Controls.Add(this.UpdateProgressBar);
            this.Controls.Add(this.ProgressRichTextBox);
            this.Controls.Add(this.FirmwareDescriptionRichTextBox);
            this.Controls.Add(this.labelProgress);
            this.Controls.Add(this.FirmwareFileComboBox);
            this.Controls.Add(this.labelFirmwareDescription);
            this.Controls.Add(this.labelFirmwareFile);
            this.Controls.Add(this.SerialServerComboBox);
            this.Controls.Add(this.labelSerialServer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpgradeDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Serial Server Manager v1.0.0";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpgradeDlg_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelSerialServer;
        private System.Windows.Forms.ComboBox SerialServerComboBox;
        private System.Windows.Forms.Label labelFirmwareFile;
        private System.Windows.Forms.ComboBox FirmwareFileComboBox;
        private System.Windows.Forms.Label labelFirmwareDescription;
        private System.Windows.Forms.RichTextBox FirmwareDescriptionRichTextBox;
        private System.Windows.Forms.Label labelProgress;
        private System.Windows.Forms.RichTextBox ProgressRichTextBox;
        private System.Windows.Forms.ProgressBar UpdateProgressBar;
        private System.Windows.Forms.Button InternetButton;
        private System.Windows.Forms.Button BrowseButton;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.Button UpgradeButton;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
