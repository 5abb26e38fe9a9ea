/*
 * Upgrades a chosen serial server's firmware from a local folder of firmware files, which can be
 * refilled by copying from a browsed folder or by downloading over the Internet. The constructor
 * fills the device and firmware lists, preselects the firmware whose version matches the device,
 * and registers the window for device notifications so WndProc can refuse removal and suspend
 * queries. Pressing Upgrade takes a device connection point, subscribes to the shared
 * UpgradeEngine's events and starts the upgrade; UpgradeCompleted releases the connection,
 * unsubscribes, reloads the file list and, on success, starts a 20-second reboot wait driven by a
 * timer. The form refuses to close while the engine is busy or the reboot wait runs, and
 * FWUpgradeCompleted becomes true only when that wait ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using SerialServerManager.UI;
using Microsoft.Win32;
using System.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace SerialServerManager
{
    public partial class UpgradeDlg : System.Windows.Forms.Form
    {
        #region Structs

        /// <summary>
        /// Managed layout of the device-interface filter passed to RegisterDeviceNotification;
        /// fields are marshaled in declared order, and the size field is filled from Marshal.SizeOf
        /// so it matches what is copied to unmanaged memory.
        /// </summary>
        struct _DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcp_size;
            public int dbcp_devicetype;
            public int dbcp_reserved;
            // GUID class
            public Guid dbcc_classguid;
            /// <summary>
            /// Only the first character of the name is declared, and the constructor sets it to 0.
            /// </summary>
            public short dbcp_name;
        }

        /// <summary>
        /// Layout used in WndProc to read the LParam block of a DBT_DEVICEREMOVECOMPLETE
        /// notification.
        /// </summary>
        struct _DEV_BROADCAST_PORT
        {
            public int dbcp_size;
            public int dbcp_devicetype;
            public int dbcp_reserved;
            public short dbcp_name;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Set to true only by RebootTimer_Tick when the reboot wait has run its full length; a
        /// failed or never-started upgrade leaves it false, so the caller can read it after the
        /// dialog closes.
        /// </summary>
        public bool FWUpgradeCompleted = false;

        #endregion

    #region Private Fields

        /// <summary>
        /// Supplies the firmware names shown in the combo, their descriptions, versions and full
        /// paths, and the folder that browsing copies into; built once from the private label.
        /// </summary>
        private FirmwareSource _firmwareSource;
        /// <summary>
        /// Created once and reused for every upgrade; its handlers are added in UpgradeButton_Click
        /// and removed on completion or on a failed start, so subscriptions do not pile up across
        /// runs.
        /// </summary>
        private UpgradeEngine _upgradeEngine;
        /// <summary>
        /// Captured when Upgrade is pressed so that UpgradeCompleted releases the same connection
        /// point that was taken.
        /// </summary>
        private String _deviceID;
        /// <summary>
        /// Ticks every REBOOT_TIMER_INTERVAL ms after a successful upgrade until
        /// REBOOT_TIMER_TIMEOUT ms have been counted.
        /// </summary>
        private System.Windows.Forms.Timer _RebootTimer;
        /// <summary>
        /// Milliseconds counted so far in the reboot wait; reset to 0 before each start.
        /// </summary>
        private int _RebootIntervalCounter;
        /// <summary>
        /// True from a successful upgrade until the reboot wait ends; UpgradeDlg_FormClosing reads
        /// it to refuse closing during the wait.
        /// </summary>
        private bool _RebootTimerRunning;

    #endregion

    #region Private Constants

        // Messages posted to form window
        private const string MSG_FAILED_BROWSE = "    Failed to browse files.";
        /// <summary>
        /// Written after a whole batch has been copied or downloaded successfully.
        /// </summary>
        private const string MSG_FILES_UPDATE = "The firmware files are ready for upgrade. " +
            "Choose firmware and press upgrade.";
        private const string MSG_COPYING_FILES_FAILED = "    Copying of One or more firmware files is failed.";

        /// <summary>
        /// Appended to the same line as the preceding " Copying name." text, since the Copying
        /// handlers write without a line break.
        /// </summary>
        private const string MSG_COPYING_FILE_DONE = " Done.";
        private const string MSG_COPYING_FILE_FAILED = " Failed.";
        private const string MSG_FOUND_FILES = "new firmware files found.";
        private const string MSG_COPYING_FILES = " Copying";
        private const string MSG_DOWNLOAD_FAILED = "    Failed to download files.";

        private const string MSG_DOWNLOADING_FILES = " Downloading";
        private const string MSG_DISCONNECTING = "Disconnecting.";
        private const string MSG_CONNECTED_SUCCESSFULLY = "Connected Successfully.";
        private const string MSG_CONNECTED_FAILED = "  Failed to connect to the remote server.";
        private const string MSG_CONNECTING = "Connecting to the Internet to check for new firmware files.";

        /// <summary>
        /// Tick length in milliseconds; with the 20000 ms timeout the wait takes 40 ticks.
        /// </summary>
        private const int REBOOT_TIMER_INTERVAL = 500;
        private const int REBOOT_TIMER_TIMEOUT = 20000;

        // Power management
        private const int WM_POWER = 0x0218;
        /// <summary>
        /// Put into m.Result by WndProc to refuse a removal query or a suspend query.
        /// </summary>
        private const Int32 BROADCAST_QUERY_DENY = 0x424D5144;
        // Device Change
        private const int WM_DEVICECHANGE = 0x0219;
        /// <summary>
        /// WM_DEVICECHANGE codes; WndProc matches only query-remove and remove-complete.
        /// </summary>
        private const int DBT_DEVICEQUERYREMOVE = 0x8001;
        private const int DBT_DEVICEQUERYREMOVEFAILED = 0x8002;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        /// <summary>
        /// Device type codes; the interface type is the one put into the registration filter.
        /// </summary>
        private const int DBT_DEVTYP_PORT = 0x00000003;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;

        /// <summary>
        /// Flags of 0 send the notifications to the window handle passed as hRecipient.
        /// </summary>
        [DllImport("User32.dll", SetLastError = true)]
        static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient,
        IntPtr NotificationFilter, int Flags);

        [DllImport("Kernel32.dll", SetLastError = true)]
        static extern int GetLastError();

    #endregion

    #region Constructors

        /// <summary>
        /// Id of the serial server to preselect; an empty string leaves the combo's default
        /// selection.
        /// </summary>
        public UpgradeDlg(String deviceID)
        {
            
            // Must come first, since every control used below is created there.
            InitializeComponent();

            _RebootTimer = new System.Windows.Forms.Timer();
            _RebootTimer.Interval = REBOOT_TIMER_INTERVAL;
            _RebootTimer.Tick += new System.EventHandler(this.RebootTimer_Tick);


            // The private label decides which firmware source is used; fw holds the names present
            // at startup.
            _firmwareSource = new FirmwareSource(PrivateLabel.GetPrivateLabel());

            String[] fw = _firmwareSource.GetBinFileNames;

            // initializing the devices combo
            DeviceManager deviceManager = DeviceManager.GetDeviceManager();
            // If SelectedIndexChanged fires while the data source is set, ValueMember is not yet
            // "Id" and SetDefaultFirmware takes its reset branch.
            SerialServerComboBox.DataSource = deviceManager.GetDevicesInfo(); ;
            SerialServerComboBox.DisplayMember = "DeviceName";
            SerialServerComboBox.ValueMember = "Id";
            // Selecting a device raises SelectedIndexChanged, but the firmware list is still empty
            // here, so the explicit SetDefaultFirmware call below is what picks the matching file.
            if (deviceID != String.Empty && deviceID != "")
                SerialServerComboBox.SelectedValue = deviceID;

            _upgradeEngine = new UpgradeEngine();

            // The combo is sorted, so names appear in sorted order whatever the order of fw.
            FirmwareFileComboBox.Items.AddRange(fw);
            SetDefaultFirmware();

            // Register for the device notification
            _DEV_BROADCAST_DEVICEINTERFACE data = new _DEV_BROADCAST_DEVICEINTERFACE();
            // Size of the marshaled struct, filled in before the copy to unmanaged memory.
            data.dbcp_size = Marshal.SizeOf(data);
            data.dbcp_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            data.dbcp_reserved = 0;
            data.dbcc_classguid = new Guid("4d36e978-e325-11ce-bfc1-08002be10318"); // Port
            data.dbcp_name = 0;

            // The filter is copied to unmanaged memory for the call and freed right after it
            // returns.
            IntPtr buffer = Marshal.AllocHGlobal(data.dbcp_size);
            Marshal.StructureToPtr(data, buffer, false);

            // Reading Handle creates the window if needed, so the notifications reach this form's
            // WndProc; the return value is not checked.
            RegisterDeviceNotification(this.Handle, buffer, 0);
            Marshal.FreeHGlobal(buffer);

            PrivateLabel privateLabel = PrivateLabel.GetPrivateLabel();
            // set on boot the correct software title
            String softwareTitle;
            // Gives "SoftwareName version" or, when a comment is set, "SoftwareName version
            // [comment]".
            if (String.IsNullOrEmpty(privateLabel.Comment))
                softwareTitle = String.Format("{0} {1}", privateLabel.SoftwareName, UI.Common.GetShortProductVersion());
            else
                softwareTitle = String.Format("{0} {1} [{2}]", privateLabel.SoftwareName, UI.Common.GetShortProductVersion(), privateLabel.Comment);

            UI.Common.SetFormTitlePicture(this, softwareTitle, privateLabel.IconPath);

            // This also enables Upgrade, so the check below must follow it to disable Upgrade
            // again when no firmware file is selected.
            FormControlsEnable(true);

            if (this.FirmwareFileComboBox.SelectedIndex == -1)
                UpgradeButton.Enabled = false;
        }
      
        /// <summary>
        /// Opens without a preselected device.
        /// </summary>
        public UpgradeDlg()
            : this("")
        {
        }
        
    #endregion

    #region Form Events

        /// <summary>
        /// handles the functionality for the windows OS events
        /// </summary>
        /// <param name="m"></param>
        protected override  void WndProc(ref System.Windows.Forms.Message m)
        {
            // Returning early keeps a deny result in m.Result; a break falls through to default
            // handling below.
            switch (m.Msg)
            {
                case WM_DEVICECHANGE:
                    IntPtr value = m.WParam;
                    // wParam carries the DBT_ event code.
                    switch (value.ToInt32())
                    {
                        // A removal query is refused whenever this dialog receives one, whether or
                        // not an upgrade is running.
                        case DBT_DEVICEQUERYREMOVE:
                            {
                                // Someone wants to detach the device, deny the request
                                m.Result = new IntPtr(BROADCAST_QUERY_DENY);
                                // As for WM_POWER, default handling would replace the deny result.
                                return;
                            }

                        case DBT_DEVICEREMOVECOMPLETE:
                            {
                                _DEV_BROADCAST_PORT dp = (_DEV_BROADCAST_PORT)Marshal.PtrToStructure(m.LParam, typeof(_DEV_BROADCAST_PORT));

                                break;
                            }
                    }
                    break;

                case WM_POWER:
                    if (m.WParam.ToInt32() == 0) // The first argument of the message (32bit declared) should be PBT_APMQUERYSUSPEND=0x0000
                    {
                        // Suspend queries are likewise refused whenever the dialog receives one,
                        // not only during an upgrade.
                        m.Result = new IntPtr(BROADCAST_QUERY_DENY);
                        return;
                    }
                    break;
            }
            // All other messages still get default handling, including WM_DEVICECHANGE unless a
            // removal was refused.
            base.WndProc(ref m);
        }

        /// <summary>
        /// browsing the pc for the latest firmware
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BrowseButton_Click(object sender, EventArgs e)
        {
            // Old progress text is cleared before each browse.
            ProgressRichTextBox.Clear();

            FolderBrowserDialog FolderSelect = new FolderBrowserDialog();
            FolderSelect.ShowNewFolderButton = false;
            // Cancelling the folder dialog ends the click with nothing else done.
            if (FolderSelect.ShowDialog() == DialogResult.OK)
            {
                FirmwareBrowse firmwarebrowse = new FirmwareBrowse();
                // Handlers go onto a new FirmwareBrowse for each browse, so earlier subscriptions
                // are not reused.
                firmwarebrowse.FilesFound += new FilesFoundEventHandler(this.firmwarebrowse_FilesFound);
                firmwarebrowse.Copying += new CopyingEventHandler(this.firmwarebrowse_Copying);
                firmwarebrowse.Copied += new CopiedEventHandler(this.firmwarebrowse_CopiedEventHandler);
                // LoadFirmwareCompleted is shared with the Internet path and reloads the combo
                // from the firmware source.
                firmwarebrowse.Completed += new RunWorkerCompletedEventHandler(LoadFirmwareCompleted);

                try
                {
                    // Copies from the chosen folder into the firmware source folder; only an
                    // exception thrown by Execute itself is caught here, later results arrive
                    // through the events.
                    firmwarebrowse.Execute(new BrowseFirmwareParams(FolderSelect.SelectedPath, _firmwareSource.FolderPath));
                }
                catch
                {
                    UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Red, "{0}", MSG_FAILED_BROWSE);
                }
            }

        }

        /// <summary>
        /// handel copy firmware to local hard disk for updating by hands event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void firmwarebrowse_CopiedEventHandler(Object sender, CopiedEventArgs e)
        {
            // A ProgressPercentage of 100 marks the end of the whole batch; lower values report a
            // single file.
            UpdateProgressBar.Value = e.ProgressPercentage;

            if (e.ProgressPercentage == 100)
            {
                if (e.Succeed)
                {
                    // The bar is reset so the next operation starts from zero.
                    UpdateProgressBar.Value = 0;
                    UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Blue, "{0}", MSG_FILES_UPDATE);
                }
                else
                {
                    UpdateProgressBar.Value = 0;
                    UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Red, "{0}", MSG_COPYING_FILES_FAILED);
                }
            }
            else
            {
                // Finishes the line begun by firmwarebrowse_Copying, e.g. " Copying fw1.bin."
                // followed by " Done." on the same line.
                if (e.Succeed)
                    UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Blue, "{0}", MSG_COPYING_FILE_DONE);
                else
                    UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Red, "{0}", MSG_COPYING_FILE_FAILED);
            }

        }

        /// <summary>
        /// The Copying event occurs between file entries to let the host application take some action.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void firmwarebrowse_Copying(object sender, CopyingEventArgs e)
        {
            // Written without a line break so the Copied handler can append the result to this
            // line.
            UI.Common.WriteToRichTextBox(ProgressRichTextBox, Color.Black, "{0} {1}.", MSG_COPYING_FILES, e.FileName);
        }
        
        /// <summary>
        /// The FilesFound event is called when files are found in the archive file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void firmwarebrowse_FilesFound(object sender, FilesFoundEventArgs e)
        {
            // Shared by the browse and Internet paths; three files give " 3 new firmware files
            // found."
            List<string> files = e.FileNames;
            UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Blue, " {0} {1}", files.Count.ToString(), MSG_FOUND_FILES);
        }


        /// <summary>
        /// Load the firmware combo after the load firmware method is completed
        /// call on browse and internet
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadFirmwareCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On error the list is left as it was; clearing the items drops the current selection.
            if (e.Error == null)
            {
                FirmwareFileComboBox.Items.Clear();
                // Reloads from the names the firmware source now reports.
                FirmwareFileComboBox.Items.AddRange(_firmwareSource.GetBinFileNames);
            }
        }
        

        /// <summary>
        /// Check firmware update from internet and load it into source folder
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InternetButton_Click(object sender, EventArgs e)
        {
            ProgressRichTextBox.Clear();

            PrivateLabel privateLabel = PrivateLabel.GetPrivateLabel();
            // A new FirmwareInternet with its own handlers is made for each click; FilesFound
            // reuses the browse handler.
            FirmwareInternet firmware = new FirmwareInternet();
            firmware.Connecting += new ConnectingEventHandler(this.firmwareInternet_Connecting);
            firmware.Connected += new ConnectedEventHandler(this.firmwareInternet_Connected);
            firmware.Disconnecting += new DisconnectingEventHandler(this.firmwareInternet_Disconnecting);
            firmware.FilesFound += new FilesFoundEventHandler(this.firmwarebrowse_FilesFound);
            firmware.Copying += new CopyingEventHandler(this.firmwareInternet_Copying);
            firmware.Copied += new CopiedEventHandler(this.firmwareInternet_Copied);
            firmware.Completed += new RunWorkerCompletedEventHandler(LoadFirmwareCompleted);

            try
            {
                // The private label gives the download settings; only exceptions thrown by
                // DownLoad itself are caught here.
                firmware.DownLoad(privateLabel);
            }
            catch
            {
                UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Red, "{0}", MSG_DOWNLOAD_FAILED);
            }
        }

        /// <summary>
        /// download firmware update from internet and load it into source folder copy is finished
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void firmwareInternet_Copied(object sender, CopiedEventArgs e)
        {
            // Unlike the browse path, each Copied event here is a per-file result; the batch
            // message comes from firmwareInternet_Disconnecting.
            UpdateProgressBar.Value = e.ProgressPercentage;
            if (e.Succeed)
                UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Green, "{0}", MSG_COPYING_FILE_DONE);
            else
                UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Red, "{0}", MSG_COPYING_FILE_FAILED);
        }

        /// <summary>
        /// copy the firmware from the internet to source direcroy is started
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void firmwareInternet_Copying(object sender, CopyingEventArgs e)
        {
            // Stays on one line, e.g. " Downloading fw1.bin.", for firmwareInternet_Copied to
            // finish.
            UI.Common.WriteToRichTextBox(ProgressRichTextBox, Color.Black, "{0} {1}.", MSG_DOWNLOADING_FILES, e.FileName);
        }

        /// <summary>
        /// connected to the internet
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void firmwareInternet_Connected(object sender, ConnectedEventArgs e)
        {
            // Re-enables the form that firmwareInternet_Connecting disabled, whether or not the
            // connection succeeded.
            this.Enabled = true;
            if (e.Succeed)
            {
                UpdateProgressBar.Value = e.ProgressPercentage;
                UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Black, "{0}", MSG_CONNECTED_SUCCESSFULLY);
            }
            else
            {
                // The bar is shown full, then reset to 0 after the failure line.
                UpdateProgressBar.Value = 100;
                UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Red, "{0}", MSG_CONNECTED_FAILED);
                UpdateProgressBar.Value = 0;
            }

        }

        /// <summary>
        /// conecting to the internet
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void firmwareInternet_Connecting(object sender, ConnectingEventArgs e)
        {
            UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Black, "{0}", MSG_CONNECTING);
            // The whole form is disabled while connecting, which also blocks its buttons, Close
            // included.
            this.Enabled = false;
        }

        /// <summary>
        /// disconnecting from the internet
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void firmwareInternet_Disconnecting(object sender, DisconnectingEventArgs e)
        {
            UpdateProgressBar.Value = e.ProgressPercentage;
            UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Black, "{0}", MSG_DISCONNECTING);
            // When isUpdate is set, the ready-for-upgrade message follows the disconnect line.
            if (e.isUpdate)
                UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Blue, "{0}", MSG_FILES_UPDATE);

            // Reset so the next operation starts from zero.
            UpdateProgressBar.Value = 0;
        }

        /// <summary>
        /// on RecordWritten event
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        void RecordWritten(object obj, RecordWrittenEventArgs e)
        {
            // Runs for each written record; a failure line and any non-empty message are both
            // shown and traced.
            UpdateProgressBar.Value = e.ProgressPercentage;

            if (!e.Succeed)
            {
                UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Red, "Failed!");                
                Trace.WriteLine("Failed!");
            }

            // A null or empty message prints nothing.
            if (e.message != null && e.message != "")
            {
                UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Red, e.message);
                Trace.WriteLine(e.message);
            }
        }

        /// <summary>
        /// Upgrade operation has completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpgradeCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This is raised once per upgrade run. The device connection is released whether or
            // not the upgrade failed; the reboot wait starts only on success, and a failure
            // re-enables the controls at once.
            if (e.Error == null)
            {
                UI.Common.WriteLineToRichTextBox(ProgressRichTextBox,
                    Color.Green, "\nFirmware {0} upgrade finished.",
                    FirmwareFileComboBox.Text);
            }
            else
            {
                UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Red, e.Error.Message);
            }
            // The bar is forced to 100 on both outcomes before the cleanup.
            UpdateProgressBar.Value = 100;

            // Uses the id stored in UpgradeButton_Click, so the connection point taken there is
            // the one released.
            DeviceManager.GetDeviceManager().ReleaseDeviceConnectionPoint(_deviceID);
            // The file list is cleared and reloaded from the firmware source, which drops the
            // current selection.
            FirmwareFileComboBox.Items.Clear();

            // reenable  before leaving
            FirmwareFileComboBox.Items.AddRange(_firmwareSource.GetBinFileNames);

            // Removing the handlers lets the next UpgradeButton_Click add them again without
            // doubling; delegate removal matches by target and method, so new delegate instances
            // work.
            _upgradeEngine.Checked -= new CheckedEventHandler(CheckedEventHandler);
            _upgradeEngine.RecordWriting -= new RecordWritingEventHandler(RecordWriting);
            _upgradeEngine.RecordWritten -= new RecordWrittenEventHandler(RecordWritten);
            _upgradeEngine.UpgradeComplete -= new RunWorkerCompletedEventHandler(UpgradeCompleted);

            if (e.Error == null)
            {
                UI.Common.WriteLineToRichTextBox(ProgressRichTextBox,
                    Color.Blue, "Waiting for device to reboot.", FirmwareFileComboBox.Text);

                UpdateProgressBar.Value = 0;
                // The counter starts at 0; the first tick adds 500.
                _RebootIntervalCounter = 0;
                _RebootTimerRunning = true;
                // Controls stay disabled until RebootTimer_Tick ends the wait.
                _RebootTimer.Start();
            }
            else
                FormControlsEnable(true);
        }

        /// <summary>
        /// On firmware combo changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FirmwareFileComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing the firmware clears the description, the progress text and the bar.
            FirmwareDescriptionRichTextBox.Clear();
            ProgressRichTextBox.Clear();
            UpdateProgressBar.Value = 0;

            // -1 means no file is selected, e.g. after the items were cleared; Upgrade stays
            // disabled then.
            if (FirmwareFileComboBox.SelectedIndex > -1)
            {
                UpgradeButton.Enabled = true;
            }
            else
            {
                UpgradeButton.Enabled = false;
                return;
            }

            string description = string.Empty;

            try
            {
                // A file whose description cannot be read shows the exception message in red and
                // keeps Upgrade disabled.
                description = _firmwareSource.GetDescriptionText(FirmwareFileComboBox.Text);
                this.FirmwareDescriptionRichTextBox.SelectionColor = Color.Black;
                UpgradeButton.Enabled = true;
            }
            catch (Exception ex)
            {
                description = ex.Message;
                this.FirmwareDescriptionRichTextBox.SelectionColor = Color.Red;
                UpgradeButton.Enabled = false;
            }
            
            // Inserting through SelectedText applies the SelectionColor chosen above to the
            // inserted text.
            FirmwareDescriptionRichTextBox.SelectedText = description;
        }


        /// <summary>
        /// Upgrade the selected firmware file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpgradeButton_Click(object sender, EventArgs e)
        {
            // Controls, Close included, are disabled for the whole run; they come back on a failed
            // start, on a failed completion, or at the end of the reboot wait.
            FormControlsEnable(false);

            ProgressRichTextBox.Clear();
            UpdateProgressBar.Value = 0;

            // Stored so UpgradeCompleted releases this device's connection point.
            this._deviceID = SerialServerComboBox.SelectedValue.ToString();

            IFramedCommunicationManager device = null;

            // A busy device gets a message box and no connection point is taken.
            if (!DeviceManager.GetDeviceManager().IsDeviceBusy(this._deviceID))
            {
                device = DeviceManager.GetDeviceManager().GetDeviceConnectionPoint(_deviceID);

                // Added per run and removed in UpgradeCompleted or in the catch below.
                _upgradeEngine.Checked += new CheckedEventHandler(CheckedEventHandler);
                _upgradeEngine.RecordWriting += new RecordWritingEventHandler(RecordWriting);
                _upgradeEngine.RecordWritten += new RecordWrittenEventHandler(RecordWritten);
                _upgradeEngine.UpgradeComplete += new RunWorkerCompletedEventHandler(UpgradeCompleted);


                UI.Common.WriteLineToRichTextBox(ProgressRichTextBox,
                    Color.Green, "Firmware {0} upgrade started.\n",
                    FirmwareFileComboBox.Text);

                try
                {
                    // Starts the upgrade asynchronously with Common.TIMEOUT_UPGRADE_RECIEVE as the
                    // receive timeout; progress and the result come back through the engine's
                    // events.
                    _upgradeEngine.UpgradeAsync(new UpgradeParams(
                        _firmwareSource.GetFullPath(FirmwareFileComboBox.Text), device, Common.TIMEOUT_UPGRADE_RECIEVE));
                }
                catch (Exception ex)
                {
                    // A failure while starting undoes what was done above: the connection point is
                    // released and the handlers are removed.
                    DeviceManager.GetDeviceManager().ReleaseDeviceConnectionPoint(_deviceID);
                    _upgradeEngine.Checked -= new CheckedEventHandler(CheckedEventHandler);
                    _upgradeEngine.RecordWriting -= new RecordWritingEventHandler(RecordWriting);
                    _upgradeEngine.RecordWritten -= new RecordWrittenEventHandler(RecordWritten);
                    _upgradeEngine.UpgradeComplete -= new RunWorkerCompletedEventHandler(UpgradeCompleted);
                    UI.Common.WriteToRichTextBox(ProgressRichTextBox, Color.Red, ex.Message);
                    // No upgrade was started, so the controls are re-enabled.
                    FormControlsEnable(true);
                }
            }
            else
            {
                MessageBox.Show("Device is busy now. Try to upgrade later.",
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                FormControlsEnable(true);
            }
        }

        /// <summary>
        /// On checked event
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void CheckedEventHandler(object obj, CheckedEventArgs e)
        {
            // Prints e.g. "File fw1.bin checked."
            UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Blue, "File {0} checked.", e.FileName);
        }

        /// <summary>
        /// on Data Reord written event
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        void RecordWriting(object obj, RecordWritingEventArgs e)
        {
            // Prints and traces e.g. "Sending packet 3 of 120."
            UpdateProgressBar.Value = e.ProgressPercentage;
            UI.Common.WriteLineToRichTextBox(ProgressRichTextBox,
                Color.Blue, "Sending packet {0} of {1}.", e.RecordNumber, e.RecordsTotal);

            Trace.WriteLine(String.Format("Sending packet {0} of {1}.", e.RecordNumber, e.RecordsTotal));
        }

        /// <summary>
        /// On Serial Server combo changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SerialServerComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selecting another device resets the progress and picks the firmware matching that
            // device's version.
            UpdateProgressBar.Value = 0;
            ProgressRichTextBox.Clear();
            SetDefaultFirmware();
        }

        /// <summary>
        /// enable disable or the main controls on the form
        /// </summary>
        /// <param name="enable"></param>
        private void FormControlsEnable(bool enable)
        {
            // The Internet button is hidden whenever the private label has no FTP configuration,
            // whatever enable says.
            PrivateLabel privateLabel = PrivateLabel.GetPrivateLabel();

            if( privateLabel.FtpConfiguration == null )
            {
                InternetButton.Visible = false;
                InternetButton.Enabled = false;
            }
            else
            {
                InternetButton.Visible = true;
                InternetButton.Enabled = enable;
            }

            BrowseButton.Enabled = enable;
            SerialServerComboBox.Enabled = enable;
            FirmwareFileComboBox.Enabled = enable;
            UpgradeButton.Enabled = enable;

            // Close is disabled with the rest; UpgradeDlg_FormClosing also blocks the other ways
            // of closing.
            CloseButton.Enabled = enable;
            
        }

        /// <summary>
        /// Each tick adds the timer interval; after 10 ticks the counter is 5000 and the bar shows
        /// 100*5000/20000 = 25, and the 40th tick reaches 20000 and ends the wait, so the last bar
        /// value is 97 from 19500.
        /// </summary>
        private void RebootTimer_Tick(object sender, EventArgs e)
        {
          _RebootIntervalCounter += _RebootTimer.Interval;
          if (_RebootIntervalCounter >= REBOOT_TIMER_TIMEOUT)
          {
            // Ending the wait sets the result flag, stops the timer, re-enables the controls and
            // allows closing again.
            FWUpgradeCompleted = true;
            UI.Common.WriteLineToRichTextBox(ProgressRichTextBox, Color.Green,"Device has rebooted.", FirmwareFileComboBox.Text);            
            _RebootTimerRunning = false;
            _RebootTimer.Stop();
            FormControlsEnable(true);            
          }
          else
          {
            // Multiplying before dividing keeps the integer result from dropping to 0.
            UpdateProgressBar.Value = 100 * _RebootIntervalCounter / REBOOT_TIMER_TIMEOUT;
          }
        }

        /// <summary>
        /// set the default firmware for upgrade acording to the 
        /// form source combo index connected to a serevr
        /// </summary>
        private void SetDefaultFirmware()
        {
            // The ValueMember check keeps the string cast of SelectedValue valid, since before
            // ValueMember is "Id" the selected value is not the device id.
            if (SerialServerComboBox.SelectedIndex != -1 && SerialServerComboBox.ValueMember == "Id")
            {
                String currentVersion = 
                    DeviceManager.GetDeviceManager().GetDeviceInfo((String)SerialServerComboBox.SelectedValue).DeviceFirmwareVersion;

                labelFirmwareFile.Text = String.Format("from firmware version {0} to the firmware contained in:", currentVersion);
                // Each file's version is compared with the device's; if several match, the last
                // one in the sorted list stays selected, and files whose version cannot be read
                // are skipped.
                foreach (String firmwarefile in FirmwareFileComboBox.Items)
                {
                    String version = String.Empty;
                    try
                    {
                        version = _firmwareSource.GetFirmwareVersion(firmwarefile);
                    }
                    catch
                    {
                        continue;
                    }

                    if (currentVersion == version)
                    {
                        // When the index changes this raises
                        // FirmwareFileComboBox_SelectedIndexChanged, which loads the description.
                        FirmwareFileComboBox.SelectedIndex = FirmwareFileComboBox.Items.IndexOf(firmwarefile);
                    }
                }
            }
            else
            {
                // With no device selected, no file is selected and the label shows the 1.0.0
                // default.
                FirmwareFileComboBox.SelectedIndex = -1;
                labelFirmwareFile.Text = "from firmware version 1.0.0 to the firmware contained in:";
            }
        }

        /// <summary>
        /// avoid closing the form when busy with writing of file to serial server
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpgradeDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is cancelled, by any means, while an upgrade runs or the reboot wait is
            // active.
            if ((this._upgradeEngine.IsBusy) || _RebootTimerRunning)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// end click on close button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseButton_Click(object sender, EventArgs e)
        {
            // Closing goes through UpgradeDlg_FormClosing, which may cancel it.
            Close();
        }
        #endregion

    }
}
