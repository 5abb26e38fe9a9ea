namespace SerialServerManager
{
    partial class ConfigurationScreen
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

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationScreen));
            this.webUIForConfigutation = new System.Windows.Forms.WebBrowser();
            this.labelChooseDevice = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.ServersDataGridView = new System.Windows.Forms.DataGridView();
            this.MAC_Address = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Server_Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Connection = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Port1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Port2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Port3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Port4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Filler = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.buttonsToolStrip = new System.Windows.Forms.ToolStrip();
            this.openToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.searchToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.upgradeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.addToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.removeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.diagnisticToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.browserToolStripButton1 = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.ServersDataGridView)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.buttonsToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // webUIForConfigutation
            // 
            this.webUIForConfigutation.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.webUIForConfigutation.AllowWebBrowserDrop = false;
            this.webUIForConfigutation.CausesValidation = false;
            this.webUIForConfigutation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webUIForConfigutation.IsWebBrowserContextMenuEnabled = false;
            this.webUIForConfigutation.Location = new System.Drawing.Point(0, 0);
            this.webUIForConfigutation.MinimumSize = new System.Drawing.Size(20, 20);
            this.webUIForConfigutation.Name = "webUIForConfigutation";
            this.webUIForConfigutation.ScriptErrorsSuppressed = true;
            this.webUIForConfigutation.Size = new System.Drawing.Size(903, 289);
            this.webUIForConfigutation.TabIndex = 2;
            this.webUIForConfigutation.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.webUIForConfigutation_PreviewKeyDown);
            this.webUIForConfigutation.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.WebBrowserDocumentCompleted);
            // 
            // labelChooseDevice
            // 
            this.labelChooseDevice.AutoSize = true;
            this.labelChooseDevice.Location = new System.Drawing.Point(5, 43);
            this.labelChooseDevice.Name = "labelChooseDevice";
            this.labelChooseDevice.Size = new System.Drawing.Size(563, 13);
            this.labelChooseDevice.TabIndex = 3;
            this.labelChooseDevice.Text = "Which device do you want to configure? Choose the device by double-clicking on one of the devices in the list below.";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Location = new System.Drawing.Point(0, 469);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(907, 22);
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // ServersDataGridView
            // 
            this.ServersDataGridView.AllowUserToAddRows = false;
            this.ServersDataGridView.AllowUserToDeleteRows = false;
            this.ServersDataGridView.AllowUserToOrderColumns = true;
            this.ServersDataGridView.AllowUserToResizeRows = false;
            this.ServersDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ServersDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Info;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.ServersDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.ServersDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ServersDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.MAC_Address,
            this.Server_Name,
            this.Connection,
            this.Port1,
            this.Port2,
            this.Port3,
            this.Port4,
            this.Filler});
            this.ServersDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ServersDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.ServersDataGridView.Location = new System.Drawing.Point(0, 0);
            this.ServersDataGridView.MultiSelect = false;
            this.ServersDataGridView.Name = "ServersDataGridView";
            this.ServersDataGridView.ReadOnly = true;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.LightSteelBlue;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.ServersDataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.ServersDataGridView.RowHeadersVisible = false;
            this.ServersDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            this.ServersDataGridView.RowsDefaultCellStyle = dataGridViewCellStyle3;
            this.ServersDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.ServersDataGridView.ShowEditingIcon = false;
            this.ServersDataGridView.Size = new System.Drawing.Size(903, 107);
            this.ServersDataGridView.TabIndex = 5;
            this.ServersDataGridView.TabStop = false;
            this.ServersDataGridView.DataSourceChanged += new System.EventHandler(this.ServersDataGridView_DataSourceChanged);
            this.ServersDataGridView.SelectionChanged += new System.EventHandler(this.ServersDataGridView_SelectionChanged);
            // 
            // MAC_Address
            // 
            this.MAC_Address.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.MAC_Address.DataPropertyName = "MACAddress";
            this.MAC_Address.HeaderText = "MAC Address";
            this.MAC_Address.Name = "MAC_Address";
            this.MAC_Address.ReadOnly = true;
            this.MAC_Address.Width = 95;
            // 
            // Server_Name
            // 
            this.Server_Name.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.Server_Name.HeaderText = "Server Name";
            this.Server_Name.Name = "Server_Name";
            this.Server_Name.ReadOnly = true;
            this.Server_Name.Width = 93;
            // 
            // Connection
            // 
            this.Connection.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.Connection.HeaderText = "Connection";
            this.Connection.Name = "Connection";
            this.Connection.ReadOnly = true;
            this.Connection.Width = 85;
            // 
            // Port1
            // 
            this.Port1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Port1.HeaderText = "Port1";
            this.Port1.Name = "Port1";
            this.Port1.ReadOnly = true;
            // 
            // Port2
            // 
            this.Port2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Port2.HeaderText = "Port2";
            this.Port2.Name = "Port2";
            this.Port2.ReadOnly = true;
            // 
            // Port3
            // 
            this.Port3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Port3.HeaderText = "Port3";
            this.Port3.Name = "Port3";
            this.Port3.ReadOnly = true;
            // 
            // Port4
            // 
            this.Port4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Port4.HeaderText = "Port4";
            this.Port4.Name = "Port4";
            this.Port4.ReadOnly = true;
            // 
            // Filler
            // 
            this.Filler.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Filler.HeaderText = " ";
            this.Filler.Name = "Filler";
            this.Filler.ReadOnly = true;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 56);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.ServersDataGridView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.webUIForConfigutation);
            this.splitContainer1.Size = new System.Drawing.Size(907, 410);
            this.splitContainer1.SplitterDistance = 111;
            this.splitContainer1.SplitterWidth = 6;
            this.splitContainer1.TabIndex = 6;
            this.splitContainer1.TabStop = false;
            // 
            // buttonsToolStrip
            // 
            this.buttonsToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.buttonsToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripButton,
            this.saveToolStripButton,
            this.searchToolStripButton,
            this.upgradeToolStripButton,
            this.addToolStripButton,
            this.removeToolStripButton,
            this.diagnisticToolStripButton,
            this.browserToolStripButton1});
            this.buttonsToolStrip.Location = new System.Drawing.Point(0, 0);
            this.buttonsToolStrip.Name = "buttonsToolStrip";
            this.buttonsToolStrip.Size = new System.Drawing.Size(907, 36);
            this.buttonsToolStrip.TabIndex = 8;
            this.buttonsToolStrip.Text = "toolStrip1";
            // 
            // openToolStripButton
            // 
            this.openToolStripButton.Image = global::SerialServerManager.Properties.Resources.III;
            this.openToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openToolStripButton.Name = "openToolStripButton";
            this.openToolStripButton.Size = new System.Drawing.Size(57, 33);
            this.openToolStripButton.Text = "Open Cfg";
            this.openToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.openToolStripButton.ToolTipText = "Open a configuration file.";
            this.openToolStripButton.Click += new System.EventHandler(this.openToolStripButton_Click);
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.Image = global::SerialServerManager.Properties.Resources.SWWW;
            this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Size = new System.Drawing.Size(55, 33);
            this.saveToolStripButton.Text = "Save Cfg";
            this.saveToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.saveToolStripButton.ToolTipText = "Save a configuration to a file.";
            this.saveToolStripButton.Click += new System.EventHandler(this.saveToolStripButton_Click);
            // 
            // searchToolStripButton
            // 
            this.searchToolStripButton.Image = global::SerialServerManager.Properties.Resources.SSS;
            this.searchToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.searchToolStripButton.Name = "searchToolStripButton";
            this.searchToolStripButton.Size = new System.Drawing.Size(79, 33);
            this.searchToolStripButton.Text = "Server Search";
            this.searchToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.searchToolStripButton.ToolTipText = "Search for a serial server.";
            this.searchToolStripButton.Click += new System.EventHandler(this.searchToolStripButton_Click);
            // 
            // upgradeToolStripButton
            // 
            this.upgradeToolStripButton.Image = global::SerialServerManager.Properties.Resources.RRRR;
            this.upgradeToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.upgradeToolStripButton.Name = "upgradeToolStripButton";
            this.upgradeToolStripButton.Size = new System.Drawing.Size(99, 33);
            this.upgradeToolStripButton.Text = "Firmware Upgrade";
            this.upgradeToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.upgradeToolStripButton.ToolTipText = "Upgrade the firmware of a serial server.";
            this.upgradeToolStripButton.Click += new System.EventHandler(this.upgradeToolStripButton_Click);
            // 
            // addToolStripButton
            // 
            this.addToolStripButton.Image = global::SerialServerManager.Properties.Resources.NNN;
            this.addToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.addToolStripButton.Name = "addToolStripButton";
            this.addToolStripButton.Size = new System.Drawing.Size(62, 33);
            this.addToolStripButton.Text = "Add VCOM";
            this.addToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.addToolStripButton.ToolTipText = "Add a virtual communications port.";
            this.addToolStripButton.Click += new System.EventHandler(this.addToolStripButton_Click);
            // 
            // removeToolStripButton
            // 
            this.removeToolStripButton.Image = global::SerialServerManager.Properties.Resources.QQQ;
            this.removeToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.removeToolStripButton.Name = "removeToolStripButton";
            this.removeToolStripButton.Size = new System.Drawing.Size(82, 33);
            this.removeToolStripButton.Text = "Remove VCOM";
            this.removeToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.removeToolStripButton.ToolTipText = "Remove a virtual communications port.";
            this.removeToolStripButton.Click += new System.EventHandler(this.removeToolStripButton_Click);
            // 
            // diagnisticToolStripButton
            // 
            this.diagnisticToolStripButton.Image = global::SerialServerManager.Properties.Resources.EEEE;
            this.diagnisticToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.diagnisticToolStripButton.Name = "diagnisticToolStripButton";
            this.diagnisticToolStripButton.Size = new System.Drawing.Size(60, 33);
            this.diagnisticToolStripButton.Text = "Diagnostic";
            this.diagnisticToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.diagnisticToolStripButton.ToolTipText = "Test a configured device.";
            this.diagnisticToolStripButton.Click += new System.EventHandler(this.diagnisticToolStripButton_Click);
            // 
            // browserToolStripButton1
            // 
            this.browserToolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("browserToolStripButton1.Image")));
            this.browserToolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.browserToolStripButton1.Name = "browserToolStripButton1";
            this.browserToolStripButton1.Size = new System.Drawing.Size(75, 33);
            this.browserToolStripButton1.Text = "Web Browser";
            this.browserToolStripButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.browserToolStripButton1.ToolTipText = "Configure the device in a web browser.";
            this.browserToolStripButton1.Click += new System.EventHandler(this.browserToolStripButton1_Click);
            // 
            // ConfigurationScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(907, 491);
            this.Controls.Add(this.buttonsToolStrip);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.labelChooseDevice);
            this.Name = "ConfigurationScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Serial Server Manager v1.0.0";
            this.VisibleChanged += new System.EventHandler(this.ConfigurationScreen_VisibleChanged);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ConfigurationScreen_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.ServersDataGridView)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.buttonsToolStrip.ResumeLayout(false);
            this.buttonsToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.WebBrowser webUIForConfigutation;
        private System.Windows.Forms.Label labelChooseDevice;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.DataGridView ServersDataGridView;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ToolStrip buttonsToolStrip;
        private System.Windows.Forms.ToolStripButton openToolStripButton;
        private System.Windows.Forms.ToolStripButton saveToolStripButton;
        private System.Windows.Forms.ToolStripButton searchToolStripButton;
        private System.Windows.Forms.ToolStripButton upgradeToolStripButton;
        private System.Windows.Forms.ToolStripButton addToolStripButton;
        private System.Windows.Forms.ToolStripButton removeToolStripButton;
        private System.Windows.Forms.ToolStripButton diagnisticToolStripButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn MAC_Address;
        private System.Windows.Forms.DataGridViewTextBoxColumn Server_Name;
        private System.Windows.Forms.DataGridViewTextBoxColumn Connection;
        private System.Windows.Forms.DataGridViewTextBoxColumn Port1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Port2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Port3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Port4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Filler;
        private System.Windows.Forms.ToolStripButton browserToolStripButton1;
    }
}
