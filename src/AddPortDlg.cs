/*
 * Lets the user pick a serial server, one of its ports and a free local COM name, then installs
 * that mapping in the background. The constructor fills the server list from DeviceManager and the
 * free COM names. Choosing a server rebuilds the port list, and choosing a port redraws the info
 * box. Add copies the choices into an options value and runs PortManager.AddPort on a
 * BackgroundWorker while a timer moves the progress bar. The completion handler reports the
 * result, refreshes the COM names and re-enables the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace SerialServerManager
{
    public partial class AddPortDlg : Form
    {
        #region const
        /// <summary>
        /// Exclusive upper bound for generated names, so FillLocalComp offers COM1 through COM255.
        /// </summary>
        private readonly int MAX_SERAIL_PORT = 256;
        private readonly string SERVER_NAME = "Server Name: {0}";
        private readonly string IP_ADDRESS = "IP Address: {0}";
        /// <summary>
        /// The TCP format takes the protocol description and the TCP mode, while MODE_NOT_TCP takes
        /// only the description.
        /// </summary>
        private readonly string MODE_TCP = "Mode: {0} {1}";
        private readonly string MODE_NOT_TCP = "Mode: {0}";
        private readonly string PORT = "{0} Port: {1}";
        /// <summary>
        /// On success the worker sets this exact string as its result. AddVcomCompleted compares
        /// the result with it to pick the icon, so any other result is shown as an error text.
        /// </summary>
        private readonly string ADD_SUCCESSFULLY = "Serial port is successfully installed";
        #endregion

        /// <summary>
        /// Snapshot of the UI choices, passed to the worker as its argument so that AddVcomAsync
        /// reads no controls from the background thread.
        /// </summary>
        private struct AddVcomOptions
        {
            public string ipAddress;
            public string comPort;
            public int portNumber;
            public string productFamily;
        }

        /// <summary>
        /// Drives the progress bar while the worker runs. Its Tick handler is attached on each Add
        /// click and detached on completion.
        /// </summary>
        private System.Windows.Forms.Timer _progressTmr = new System.Windows.Forms.Timer();
        private BackgroundWorker _bWorker = new BackgroundWorker();
        /// <summary>
        /// Servers keyed by Id, and the selected server's ports keyed by port number. Both are
        /// rebuilt on each fill and used to guard and look up selections.
        /// </summary>
        private Dictionary<string, DeviceInfo> _deviceinfos = new Dictionary<string,DeviceInfo>();
        private Dictionary<int,DevicePortInfo> _deviceportinfos = new Dictionary<int,DevicePortInfo>();

        public AddPortDlg(string deviceID)
        {
            InitializeComponent();
            // FillVers runs before FillLocalComp, because binding the server list can already load
            // the port list and the info box.
            FillVers(deviceID);
            FillLocalComp();

            // The window title is the software name plus the short version, followed by the label
            // comment in brackets when there is one.
            PrivateLabel pl = PrivateLabel.GetPrivateLabel();
            string fullName;
            if (string.IsNullOrEmpty(pl.Comment))
                fullName = string.Format("{0} {1}", pl.SoftwareName, UI.Common.GetShortProductVersion());
            else
                fullName = string.Format("{0} {1} [{2}]", pl.SoftwareName, UI.Common.GetShortProductVersion(),
                    pl.Comment);
            UI.Common.SetFormTitlePicture(this, fullName, pl.IconPath);
        }

        private void FillVers(string deviceID)
        {
            cbVers.Items.Clear();
            List<DeviceInfo> baseDeviceInfo = DeviceManager.GetDeviceManager().GetDevicesInfo();
            _deviceinfos.Clear();
            foreach ( DeviceInfo di in baseDeviceInfo )
            {
                try
                {
                    // Add throws on a repeated Id. The catch keeps the first entry, while the
                    // combo box still binds the full list, repeat included.
                    _deviceinfos.Add(di.Id, di);
                }
                catch { }
            }
            // The dictionary is filled before binding, so a SelectedIndexChanged raised by the
            // binding passes the Count check in cbVers_SelectedIndexChanged and loads the ports.
            cbVers.DataSource = baseDeviceInfo;
            cbVers.DisplayMember = "DeviceName";
            cbVers.ValueMember = "Id";

            // Preselects the requested server only when the id is non-empty and the list has
            // items.
            if (cbVers.Items.Count > 0 && deviceID != string.Empty && deviceID != "" )
            {
                cbVers.SelectedValue = deviceID;
            }
        }

        private void FillLocalComp()
        {
            cbLocalComp.Items.Clear();
            // A null result from ComputerInfo is treated as no ports in use, so every name is
            // offered.
            List<string> localComPorts = ComputerInfo.GetComPorts() ?? new List<string>();
            // Trace: if COM1 and COM3 are in use, the list starts COM2, COM4, COM5, and COM2 gets
            // selected.
            for (int i = 1; i < this.MAX_SERAIL_PORT; i ++)
            {
                bool isExist = false;
                string currentPortStr = string.Format("COM{0}", i.ToString());
                foreach ( string portStr in localComPorts )
                {
                    if ( currentPortStr == portStr )
                    {
                        isExist = true;
                        break;
                    }
                }
                if ( !isExist )
                {
                    cbLocalComp.Items.Add(currentPortStr);
                }
            }
            // When all 255 names are taken the list stays empty, and btnAdd_Click then returns at
            // its empty-text check.
            if (cbLocalComp.Items.Count > 0)
            {
                cbLocalComp.SelectedIndex = 0;
            }
        }

        private void FillPortNum( DeviceInfo di )
        {
            // Unbinding first lets the member names be set before the new list is bound. The
            // dictionary keeps the first port when a port number repeats.
            cbPortNum.DataSource = null;
            _deviceportinfos.Clear();
            foreach ( DevicePortInfo dpi in di.DevicePortInfos )
            {
                try
                {
                    _deviceportinfos.Add(dpi.PortNumber, dpi);
                }
                catch { }
            }
            cbPortNum.DisplayMember = "PortNumber";
            cbPortNum.ValueMember = "PortNumber";
            cbPortNum.DataSource = di.DevicePortInfos;
            if (cbPortNum.Items.Count > 0)
            {
                cbPortNum.SelectedIndex = 0;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void cbVers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Does nothing while no servers are loaded.
            if ( _deviceinfos.Count > 0 )
            {
                FillPortNum((DeviceInfo)cbVers.SelectedItem);
            }
        }

        private void cbPortNum_SelectedIndexChanged(object sender, EventArgs e)
        {
            rtbInfo.Clear();
            // Name and IP are written for any selection. The mode and port lines follow only when
            // the selected number is found in _deviceportinfos.
            UI.Common.WriteLineToRichTextBox(rtbInfo, Color.Black, SERVER_NAME, ((DeviceInfo)cbVers.SelectedItem).DeviceName);
            UI.Common.WriteLineToRichTextBox(rtbInfo, Color.Black, IP_ADDRESS, ((DeviceInfo)cbVers.SelectedItem).IpAddress);
            if ( cbPortNum.SelectedValue != null )
            {
                DevicePortInfo currentDevicePortInfo;
                int portNumber = Convert.ToInt32(cbPortNum.SelectedValue);
                if (_deviceportinfos.Count > 0 && _deviceportinfos.TryGetValue(portNumber, out currentDevicePortInfo))
                {
                    // TCP ports also show the TCP mode. The port line below reuses the protocol
                    // description as its prefix.
                    if (currentDevicePortInfo.ProtocolMode == Messages.Protocol.TCP)
                    {
                        UI.Common.WriteLineToRichTextBox(rtbInfo, Color.Black, MODE_TCP,
                            Messages.Common.GetEnumsDescription(currentDevicePortInfo.ProtocolMode),
                            currentDevicePortInfo.TCP_Mode.ToString());
                    }
                    else
                    {
                        UI.Common.WriteLineToRichTextBox(rtbInfo, Color.Black, MODE_NOT_TCP,
                            Messages.Common.GetEnumsDescription(currentDevicePortInfo.ProtocolMode));
                    }
                    UI.Common.WriteLineToRichTextBox(rtbInfo, Color.Black, PORT, 
                        Messages.Common.GetEnumsDescription(currentDevicePortInfo.ProtocolMode),
                        currentDevicePortInfo.ProtocolPort);
                }
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // No selected port value means no server or a server with no ports, and an empty COM
            // text means no free local name is left.
            if (cbPortNum.SelectedValue == null || cbLocalComp.Text == string.Empty)
            {
                return;
            }

            pbAddVcom.Value = 0;
            _progressTmr.Interval = 1800;
            _progressTmr.Tick += new EventHandler(this.ProgressChanged);
            _progressTmr.Start();

            this.Cursor = Cursors.WaitCursor;
            // Disabling the whole form blocks another Add or a selection change until
            // AddVcomCompleted re-enables it.
            this.Enabled = false;

            if (!_bWorker.IsBusy)
            {
                AddVcomOptions options = new AddVcomOptions();
                options.ipAddress = ((DeviceInfo)cbVers.SelectedItem).IpAddress;
                options.comPort = cbLocalComp.SelectedItem.ToString();
                options.portNumber = Convert.ToInt32(cbPortNum.SelectedValue.ToString());
                options.productFamily = ((DeviceInfo)cbVers.SelectedItem).ProductFamily;
                // Worker handlers are attached per run and detached in AddVcomCompleted, so a
                // later run does not call them twice.
                _bWorker.DoWork += new DoWorkEventHandler(this.AddVcomAsync);
                _bWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.AddVcomCompleted);
                _bWorker.RunWorkerAsync(options);
            }
        }

        private void AddVcomCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Jumps to full whether or not the timer reached its cap of 93. The bar is reset once
            // the message box closes.
            pbAddVcom.Value = 100;
            _progressTmr.Stop();
            _progressTmr.Tick -= new EventHandler(this.ProgressChanged);

            _bWorker.DoWork -= new DoWorkEventHandler(this.AddVcomAsync);
            _bWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.AddVcomCompleted);

            MessageBoxIcon mbIcon;
            if ((string)e.Result == ADD_SUCCESSFULLY)
            {
                mbIcon = MessageBoxIcon.Information;
            }
            else
            {
                mbIcon = MessageBoxIcon.Error;
            }
            MessageBox.Show((string)e.Result, this.Text, MessageBoxButtons.OK, mbIcon);
            // Rebuilds the free COM names, so a name that ComputerInfo now reports as in use drops
            // out of the list.
            FillLocalComp();
            pbAddVcom.Value = 0;
            this.Cursor = Cursors.Default;
            this.Enabled = true;
        }

        /// <summary>
        /// Runs on the worker thread. Any exception becomes its message as the result, so the
        /// completion handler always gets a string.
        /// </summary>
        private void AddVcomAsync(object sender, DoWorkEventArgs e)
        {
            try
            {
                AddVcomOptions options = (AddVcomOptions)e.Argument;
                
                PortInfo info = new PortInfo(options.ipAddress, options.comPort, options.portNumber);
                // The check ignores case: "oem" or "*" gives the plain name "Serial Server", and a
                // family such as "ABC" gives "ABC Serial Server".
                if ( options.productFamily.ToUpper() == "OEM" || options.productFamily.ToUpper() == "*" )
                {
                    info.Device_Name = "Serial Server";
                }
                else
                {
                    info.Device_Name = string.Format("{0} Serial Server", options.productFamily);
                }
                PortManager pm = new PortManager();
                pm.AddPort(info);
                e.Result = ADD_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                e.Result = ex.Message;
            }
        }

        /// <summary>
        /// Adds 3 on each 1800 ms tick. From 0 the bar reaches 93 after 31 ticks, about 56 seconds,
        /// and the next tick stops the timer. Completion then sets it to 100.
        /// </summary>
        private void ProgressChanged(object sender, EventArgs e)
        {
            if ( pbAddVcom.Value < 93 )
            {
                pbAddVcom.Increment(3);
            }
            else
            {
                _progressTmr.Stop();
            }
        }
    }
}
