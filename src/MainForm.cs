/*
 * Runs a serial-server search from this form. The search button turns the checked radio button and
 * the trimmed address text into SearchParams and starts _searchEngene. The engine's events then
 * write progress lines to progressRichTextBox and move searchProgressBar. The search controls stay
 * disabled until SearchComplete, which picks the outcome and re-enables them. _searchingAddress is
 * shared by the click handler, which resets it, and the BeforeSearchOne handler, which uses it so
 * each address gets a single line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SerialServerManager
{
    /// <summary>
    /// The search screen: searches all networks, one IP address, all serial ports or one serial
    /// port, then hands the devices found to the device list.
    /// </summary>
    public partial class MainForm : Form
    {
        private const string MSG_SEARCH_STARTED = "Searching for serial servers...";
        private const string MSG_SEARCHING = "Searching {0}...";
        private const string MSG_FOUND = "Found {0} ({1}) at {2}.";
        private const string MSG_NOT_FOUND = "No serial server at {0}.";
        private const string MSG_CANCELLED = "Search cancelled.";
        private const string MSG_NO_DEVICES_TITLE = "No serial servers were found.";
        private static readonly List<string> MSG_NO_DEVICES = new List<string>(new string[] {
            "Check that the serial server is powered on and connected.",
            "Check the address or the serial port you searched.",
            "Check that no firewall blocks the search." });

        /// <summary>
        /// Created once with the form and reused for every search; its four event handlers are
        /// attached only in the constructor.
        /// </summary>
        private SearchEngene _searchEngene = new SearchEngene();
        /// <summary>
        /// Last address reported by BeforeSearchOne; null means no line has been written yet for
        /// the current search.
        /// </summary>
        private string _searchingAddress;

        public MainForm()
        {
            InitializeComponent();

            UI.Common.SetFormTitlePicture(this);

            string logoPath = PrivateLabel.GetPrivateLabel().LogoPath;
            if (File.Exists(logoPath))
                logoPictureBox.Image = Image.FromFile(logoPath);

            _searchEngene.StartSearch += new StartSearchEventHandler(SearchEngene_StartSearch);
            _searchEngene.BeforeSearchOne += new BeforeSearchOneEventHandler(SearchEngene_BeforeSearchOne);
            _searchEngene.DeviceFound += new FoundEventHandler(SearchEngene_DeviceFound);
            _searchEngene.SearchComplete += new RunWorkerCompletedEventHandler(SearchEngene_SearchComplete);

            // Puts the form into its idle state, which also syncs addressTextBox with the radio
            // button checked at start.
            SearchControlsEnable(true);
        }

        private void searchButton_Click(object sender, EventArgs e)
        {
            SearchParams searchParams = new SearchParams();
            searchParams.PrivateLabel = PrivateLabel.GetPrivateLabel();
            searchParams.SearchAddress = addressTextBox.Text.Trim();
            // Any state in which none of the first three radio buttons is checked falls through to
            // CertainSerial.
            if (allNetworksRadioButton.Checked)
                searchParams.SearchOption = SearchOption.AllIp;
            else if (ipAddressRadioButton.Checked)
                searchParams.SearchOption = SearchOption.CertainIp;
            else if (allSerialRadioButton.Checked)
                searchParams.SearchOption = SearchOption.AllSerial;
            else
                searchParams.SearchOption = SearchOption.CertainSerial;

            progressRichTextBox.Clear();
            searchProgressBar.Value = 0;
            // Reset to null so the first address of a new search differs from it and gets its
            // line, even when it equals the last address of the previous search.
            _searchingAddress = null;
            // Disabled before SearchAcync so the search button cannot start a second search while
            // this one runs; SearchComplete enables it again.
            SearchControlsEnable(false);
            _searchEngene.SearchAcync(searchParams);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            _searchEngene.CancelSearchAsync();
        }

        private void SearchOption_CheckedChanged(object sender, EventArgs e)
        {
            // The address is used only by the two single-target options; with
            // allNetworksRadioButton checked, for example, the box is disabled.
            addressTextBox.Enabled = ipAddressRadioButton.Checked || serialPortRadioButton.Checked;
        }

        private void SearchEngene_StartSearch(object sender, StartSearchEventArgs e)
        {
            UI.Common.WriteLineToRichTextBox(progressRichTextBox, Color.Black, MSG_SEARCH_STARTED);
        }

        /// <summary>
        /// Raised again while an address is listened to; its line is written once.
        /// </summary>
        private void SearchEngene_BeforeSearchOne(object sender, BeforeSearchOneEventArgs e)
        {
            SetProgress(e.ProgressPercentage);
            // Only a change of address writes a line: events for A, A, B write two lines, while
            // SetProgress above runs for all three.
            if (e.SearchingAddress != _searchingAddress)
                UI.Common.WriteLineToRichTextBox(progressRichTextBox, Color.Black, MSG_SEARCHING, e.SearchingAddress);
            _searchingAddress = e.SearchingAddress;
        }

        private void SearchEngene_DeviceFound(object sender, FoundEventArgs e)
        {
            SetProgress(e.ProgressPercentage);
            if (e.Found)
                UI.Common.WriteLineToRichTextBox(progressRichTextBox, Color.Blue, MSG_FOUND, e.DeviceInfo.DeviceName, e.DeviceInfo.MacAddress, e.Address);
            else
                UI.Common.WriteLineToRichTextBox(progressRichTextBox, Color.Gray, MSG_NOT_FOUND, e.Address);
        }

        /// <summary>
        /// An error is shown; no device opens NoDevicesFoundDlg; otherwise the device list shows
        /// the devices and this screen hides.
        /// </summary>
        private void SearchEngene_SearchComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // Done before any branch returns, so every outcome leaves the form ready for another
            // search.
            SearchControlsEnable(true);
            searchProgressBar.Value = 0;

            // Error and Cancelled are checked before e.Result because reading
            // RunWorkerCompletedEventArgs.Result throws when either is set.
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (e.Cancelled)
            {
                UI.Common.WriteLineToRichTextBox(progressRichTextBox, Color.Red, MSG_CANCELLED);
                return;
            }

            if (((SearchCompleteEventArgs)e.Result).DevicesInfo.Count == 0)
            {
                NoDevicesFoundDlg noDevicesFoundDlg = new NoDevicesFoundDlg(MSG_NO_DEVICES_TITLE, MSG_NO_DEVICES);
                noDevicesFoundDlg.ShowDialog(this);
                return;
            }

            this.Hide();
            // An open ConfigurationScreen is reused rather than a second one being created; this
            // form is only hidden, not closed.
            Form configurationScreen = Common.GetApplicationFormByName("ConfigurationScreen");
            if (configurationScreen == null)
                configurationScreen = new ConfigurationScreen();
            configurationScreen.Show();
        }

        private void SetProgress(int percentage)
        {
            // ProgressBar.Value throws for a value outside the bar's range, so the percentage is
            // clamped: 130 becomes 100 and -5 becomes 0.
            searchProgressBar.Value = Math.Max(0, Math.Min(100, percentage));
        }

        private void SearchControlsEnable(bool enable)
        {
            searchOptionGroupBox.Enabled = enable;
            searchButton.Enabled = enable;
            cancelButton.Enabled = !enable;
            // Running the option handler again makes addressTextBox match the checked radio button
            // once the group is enabled.
            if (enable)
                SearchOption_CheckedChanged(this, EventArgs.Empty);
        }
    }
}
