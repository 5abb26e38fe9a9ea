using System.Windows.Forms;

namespace SerialServerManager
{
    partial class AddPortDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cbVers = new System.Windows.Forms.ComboBox();
            this.cbPortNum = new System.Windows.Forms.ComboBox();
            this.cbLocalComp = new System.Windows.Forms.ComboBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.rtbInfo = new System.Windows.Forms.RichTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.pbAddVcom = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(130, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "I want to use serial server:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 59);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(137, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "and map serial port number:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 99);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(123, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "to the local computer as:";
            // 
            // cbVers
            // 
            this.cbVers.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbVers.FormattingEnabled = true;
            this.cbVers.Items.AddRange(new object[] {
            "VERS907"});
            this.cbVers.Location = new System.Drawing.Point(12, 35);
            this.cbVers.Name = "cbVers";
            this.cbVers.Size = new System.Drawing.Size(121, 21);
            this.cbVers.TabIndex = 3;
            this.cbVers.SelectedIndexChanged += new System.EventHandler(this.cbVers_SelectedIndexChanged);
            // 
            // cbPortNum
            // 
            this.cbPortNum.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbPortNum.FormattingEnabled = true;
            this.cbPortNum.Items.AddRange(new object[] {
            "2"});
            this.cbPortNum.Location = new System.Drawing.Point(12, 75);
            this.cbPortNum.Name = "cbPortNum";
            this.cbPortNum.Size = new System.Drawing.Size(121, 21);
            this.cbPortNum.TabIndex = 4;
            this.cbPortNum.SelectedIndexChanged += new System.EventHandler(this.cbPortNum_SelectedIndexChanged);
            // 
            // cbLocalComp
            // 
            this.cbLocalComp.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbLocalComp.FormattingEnabled = true;
            this.cbLocalComp.Items.AddRange(new object[] {
            "COM7"});
            this.cbLocalComp.Location = new System.Drawing.Point(12, 115);
            this.cbLocalComp.Name = "cbLocalComp";
            this.cbLocalComp.Size = new System.Drawing.Size(121, 21);
            this.cbLocalComp.TabIndex = 5;
            //
            // btnAdd
            //
            this.btnAdd.Location = new System.Drawing.Point(190, 178);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 7;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnClose
            //
            this.btnClose.Location = new System.Drawing.Point(271, 178);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 8;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // rtbInfo
            //
            this.rtbInfo.BackColor = System.Drawing.SystemColors.Window;
            this.rtbInfo.Location = new System.Drawing.Point(159, 35);
            this.rtbInfo.Name = "rtbInfo";
            this.rtbInfo.ReadOnly = true;
            this.rtbInfo.Size = new System.Drawing.Size(187, 101);
            this.rtbInfo.TabIndex = 9;
            this.rtbInfo.Text = "Server Name: VESR904\nIP Address:169.254.0.42\nMode: TCP Server\nTCP Port:4001";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(156, 19);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(189, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "The information about the serial port is:";
            // 
            // pbAddVcom
            // 
            this.pbAddVcom.Location = new System.Drawing.Point(12, 150);
            this.pbAddVcom.Name = "pbAddVcom";
            this.pbAddVcom.Size = new System.Drawing.Size(334, 20);
            this.pbAddVcom.TabIndex = 11;
            // 
            // AddPortDlg
            // 
            this.AccessibleRole = AccessibleRole.Dialog;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(356, 210);
            this.Controls.Add(this.pbAddVcom);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.rtbInfo);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.cbLocalComp);
            this.Controls.Add(this.cbPortNum);
            this.Controls.Add(this.cbVers);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddPortDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Serial Server Manager v 1.0.0";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Label label1;
        private Label label2;
        private Label label3;
        private ComboBox cbVers;
        private ComboBox cbPortNum;
        private ComboBox cbLocalComp;
        private Button btnAdd;
        private Button btnClose;
        private RichTextBox rtbInfo;
        private Label label4;
        private ProgressBar pbAddVcom;
    }
}
