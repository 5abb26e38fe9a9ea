/*
 * Drives a form that lists serial servers in a grid, keeps their reachability colours current with
 * a timer-driven sweep, and lets the user log in to and edit the selected device through local
 * HTML pages shown in an embedded browser. The form is set as the browser's scripting object, so
 * page script can call the public Logging, LoadFromWeb and RefreshPage, while
 * WebBrowserDocumentCompleted fills each freshly loaded page from the in-memory
 * _deviceConfiguration. Leaving a page copies its fields back into that object, and reaching the
 * reboot page writes the whole object to the device. The sweep and the configuration actions
 * borrow the same device-manager connection points, so several actions set _stopRefreshDevices
 * while they may hold one and clear it afterwards. Toolbar handlers add configuration file load
 * and save, firmware upgrade, port add and remove, and diagnostics.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using SerialServerManager.Messages;
using SerialServerManager.UI;


namespace SerialServerManager
{
    /// <summary>
    /// Screen of ports configuration, device configuration and device firmware upgrade.
    /// </summary>
    [ComVisibleAttribute(true)]
    public partial class ConfigurationScreen : Form
    {
        #region Constants

        /// <summary>
        /// Ask message.
        /// </summary>
	private const string GOTO_SEARCH_QUESTION = "IP address of the device has been changed. Do you want to go to Search Screen?";
        /// <summary>
        /// Information message.
        /// </summary>
	private const string DEVICE_IS_REBOOTTING_MESS = "Device is rebooting now...";
        /// <summary>
        /// Timeout for rebooting.
        /// </summary>
        private const int REBOOTING_TIME_MS = 15000;
        #endregion

        #region member vars

        /// <summary>
        /// Configuration of device.
        /// </summary>
        private ConfigurationRequest _deviceConfiguration;
        /// <summary>
        /// Refreshing of login page.
        /// </summary>
        private System.Windows.Forms.Timer _loginPageTmr;
        /// <summary>
        /// Refreshing devices table by timer value.
        /// </summary>
        private System.Windows.Forms.Timer _refreshDevicesTmr; // controls when to refresh the status displayed.

        /// <summary>
        /// Read only once, in the constructor, to decide whether the sweep timer starts at all;
        /// changing it afterwards neither starts nor stops a timer that already exists.
        /// </summary>
        private bool _isRefreshEnabled = true; // indicates whether or not to refresh the status display.
        /// <summary>
        /// When true, Logging compares the typed password with the one read from the device before
        /// it opens the general page; when false, any configuration that was read successfully
        /// opens that page.
        /// </summary>
        private bool _isCheckPassword = true;
        /// <summary>
        /// Chooses how Open Cfg and Save Cfg work: true works on the in-memory _deviceConfiguration
        /// and needs a prior login, false reads from or writes to the device directly through
        /// ConfigurationEngene without touching the pages.
        /// </summary>
        private bool _isConfigOnWebUI = true;

        /// <summary>
        /// Singleton taken in the constructor; the sweep uses it to ask whether a device is busy
        /// and to borrow and return the device's connection point.
        /// </summary>
        private DeviceManager _devManager; // use this to possibly refresh status display after timer ticks.
        /// <summary>
        /// Id of the device whose sweep search is in flight; DeviceRefreshComplete releases the
        /// connection point under this id, so it must not change between RefreshDevice and the
        /// completion event.
        /// </summary>
        private string _deviceID; // device being refreshed (for refreshing after timer ticks);

        /// <summary>
        /// Zero-based grid row the sweep is working on; it advances after each device and wraps to
        /// 0 after the last row, where the sweep then waits for the next timer tick.
        /// </summary>
        private int _devIndex; // table row index of device being refreshed (for refreshing after timer ticks);
        /// <summary>
        /// Set while a login, a dialog or a file operation may be using a device connection point;
        /// the sweep checks it before each device and, when it is set, hands control back to the
        /// timer instead of chaining to the next row.
        /// </summary>
        private bool _stopRefreshDevices; // prevents devices being refreshed while configuring
        /// <summary>
        /// Set by SetConfiguration when the user cancels a failed write; RefreshPage then does
        /// nothing, so the save page shown afterwards is not replaced by the login page. A
        /// successful write clears it again.
        /// </summary>
        private bool _stopRefreshPage; // prevents returning to the login page after a failed save


        /// <summary>
        /// Format for the page heading: the device name followed by its IP address inside spaced
        /// parentheses, giving "name ( address )".
        /// </summary>
        private readonly string _DEVICE_TITLE = "{0} ( {1} )";
        /// <summary>
        /// Multi-line text for the login page's DeviceInfo element; the five placeholders take
        /// model, firmware version, hardware version, MAC address and link status, in that order.
        /// </summary>
        private readonly string _DEVICE_INFO = "Model: {0}\nFirmware Version: {1}\nHardware Version: {2}\nMAC Address: {3}\nLink Status: {4}";
        /// <summary>
        /// Upper-cased name of the page on display; every comparison in this class upper-cases both
        /// sides, so page names match regardless of letter case.
        /// </summary>
        private string _currentPageName = "login.html".ToUpper();
        /// <summary>
        /// Separates page name from port number in request strings: "PORT_SERIAL.HTML?2" splits
        /// into the page "PORT_SERIAL.HTML" and the port "2".
        /// </summary>
        private char[] _urlParameterSeparator = new char[] { '?' };
        /// <summary>
        /// One-based number of the port the current page edits, or -1 on pages that are not
        /// per-port; port N is stored at PortsSettings[N - 1].
        /// </summary>
        private int _currentPortNumber = -1;
        /// <summary>
        /// Milliseconds RefreshPage waits before returning to the login page; LoadFromWeb replaces
        /// it with what is left of the reboot wait, or with 0 when the user goes straight to the
        /// search screen.
        /// </summary>
        private int _refreshRemainingTime = 15000; // this is how long we wait to the next request
        /// <summary>
        /// Interval of the sweep timer: a full pass over all rows can begin at most once per 30 000
        /// ms tick.
        /// </summary>
        private int _refreshDeviceTime = 30000;	// how often to refresh. machine-time not user settable.
        /// <summary>
        /// Highest port number the page navigation has a divPort_ block for; blocks numbered above
        /// the device's port count, up to this value, are hidden on each loaded page.
        /// </summary>
        private int _maxPortsCount = 8;
        /// <summary>
        /// Baseline captured at a successful password check; at reboot it is compared with the
        /// edited configuration to detect a change of network mode or of static IP address.
        /// </summary>
        private ConfigurationRequest _initialConfiguration = new ConfigurationRequest();

        /// <summary>
        /// Row colours for a device that answered and is on the same network: the NotSelected value
        /// becomes the row BackColor, the Selected value its SelectionBackColor, and the two
        /// foreground values are the matching text colours.
        /// </summary>
        private Color _sameNetworkNotSelected = Color.FromArgb(0, 156, 217); 
        private Color _SameNetworkNotSelectedForeground = Color.FromArgb(0, 0, 0);
        private Color _sameNetworkSelected = Color.FromArgb(0, 242, 255); 
        private Color _SameNetworkSelectedForeground = Color.FromArgb(0, 0, 0);

        /// <summary>
        /// The same pairing of background, selection background and text colours for a device that
        /// answered but is reported as being on a different network.
        /// </summary>
        private Color _differentNetworkNotSelected = Color.FromArgb(255, 149, 78); 
        private Color _differentNetworkNotSelectedForeground = Color.FromArgb(0, 0, 0);
        private Color _differentNetworkSelected = Color.FromArgb(255, 219, 158);  
        private Color _differentNetworkSelectedForeground = Color.FromArgb(0, 0, 0);

        /// <summary>
        /// Colours for a device that did not answer. ChangeSelectionColor recognises a silent row
        /// by comparing its BackColor with _nonresponsiveNotSelected, so that value has to stay
        /// different from the other two not-selected background colours.
        /// </summary>
        private Color _nonresponsiveNotSelected = Color.FromArgb(166, 166, 166);
        private Color _nonresponsiveNotSelectedForeground = Color.FromArgb(0, 0, 0);
        private Color _nonresponsiveSelected = Color.FromArgb(220, 220, 220);
        private Color _nonresponsiveSelectedForeground = Color.FromArgb(0, 0, 0);

        /// <summary>
        /// One-shot delay before the current page is reloaded; started by F5 and after a completed
        /// firmware upgrade, and restarted whenever a reload attempt throws.
        /// </summary>
        private Timer _RefreshWebPageTimer;
        /// <summary>
        /// Shared font instances: ChangeSelectionColor puts the regular one on every row and then
        /// the bold one on the selected row, so only one row appears bold.
        /// </summary>
        private Font _rowFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
        private Font _selectedRowFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
   


        #endregion

        /// <summary>
        /// Creates the controls, starts the device sweep, prepares the page-reload timer and builds
        /// the window title from the private label settings.
        /// </summary>
        public ConfigurationScreen()
        {
            // Has to run first, because every later statement touches controls that
            // InitializeComponent creates.
            InitializeComponent();

			// get the device manager
			_devManager = DeviceManager.GetDeviceManager();

            _refreshDevicesTmr = new System.Windows.Forms.Timer();
            // This is the Windows Forms timer, so ticks arrive on the UI thread and the sweep
            // handlers can touch the grid without marshalling.
            _refreshDevicesTmr.Interval = _refreshDeviceTime;	// overall time for full refresh
                                                                // add the refreshing event handler

            _refreshDevicesTmr.Tick += new EventHandler(RefreshDevicesEventHandler);
            // start the timer
            if (_isRefreshEnabled)
            {
                // Because the timer only fires after a full interval, the first sweep pass begins
                // 30 000 ms after construction rather than immediately.
                _refreshDevicesTmr.Start();
            }


            _RefreshWebPageTimer = new Timer();
            // Gives 500 ms between an F5 press, or a finished upgrade, and the actual reload of
            // the page.
            _RefreshWebPageTimer.Interval = 500;
            _RefreshWebPageTimer.Tick +=new EventHandler(RefreshWebPageTimer_Tick);

            PrivateLabel privateLabel = PrivateLabel.GetPrivateLabel();
            string title_text;
            if (string.IsNullOrEmpty(privateLabel.Comment))
            {
                // Without a comment the title is the software name and the short product version
                // separated by a single space.
                title_text = string.Format("{0} {1}", privateLabel.SoftwareName, SerialServerManager.UI.Common.GetShortProductVersion());
            }
            else
            {
                // With a comment, the same two parts are followed by the comment enclosed in
                // square brackets.
                title_text = string.Format("{0} {1} [{2}]", privateLabel.SoftwareName, SerialServerManager.UI.Common.GetShortProductVersion(), privateLabel.Comment);
            }

            // The shared helper applies both the composed title text and the private label's icon
            // to this form.
            SerialServerManager.UI.Common.SetFormTitlePicture(this, title_text, privateLabel.IconPath);

            browserToolStripButton1.Visible = false;
        }
		#region PING methods

		/// ////////////////////////////////////////////////////////////
		/// <summary>
		/// Refresh Devices Event by timer.
		/// </summary>
		/// <param name="Sender"></param>
		/// <param name="e"></param>
		private void RefreshDevicesEventHandler(object Sender, EventArgs e)
		{
            // A tick that arrives while an operation has paused the sweep is simply dropped and
            // the timer keeps running, so the sweep tries again on the next tick; a pass that does
            // start stops the timer itself.
            if (!_stopRefreshDevices)
            {
                RefreshDevice();
            }
		}

		/// ////////////////////////////////////////////////////////////
		/// <summary>
		/// Refresh the current device and move to the next device (wrap-around at end of device list).
		/// </summary>
		private void RefreshDevice()
		{
            // The timer is stopped for the whole pass; whichever path ends the pass, reaching the
            // last row or finding the stop flag set, starts it again.
            _refreshDevicesTmr.Stop();

            // A new search engine for every device, so the two handlers attached below belong to
            // this single search only.
            SearchEngene searchEngene = new SearchEngene();

            // add handler for end of search
            searchEngene.SearchComplete += new RunWorkerCompletedEventHandler(DeviceRefreshComplete);
            // Refresh_DeviceFound recolours the current row; DeviceRefreshComplete then releases
            // the device and moves the pass on to the next row.
            searchEngene.DeviceFound += new FoundEventHandler(Refresh_DeviceFound);

            // construct search params
            SearchParams searchParams = new SearchParams();

            // Precondition: _devIndex must address an existing row. The id is stored in the field
            // so the completion handler releases the same device later.
            _deviceID = ((DeviceInfo)ServersDataGridView.Rows[_devIndex].DataBoundItem).Id;
            // A busy device is skipped without a search, because another operation already holds
            // its connection point.
            if (!_devManager.IsDeviceBusy(_deviceID))
            {

                // Borrows the device's connection point for the search; DeviceRefreshComplete
                // hands it back when the search finishes.
                searchParams.ConnectionPoint = _devManager.GetDeviceConnectionPoint(_deviceID);
                searchParams.PrivateLabel = PrivateLabel.GetPrivateLabel();
                searchParams.SearchAddress = ((DeviceInfo)ServersDataGridView.Rows[_devIndex].DataBoundItem).Id;
                // Searching through the device's own connection point probes just this one device
                // instead of scanning for devices in general.
                searchParams.SearchOption = SearchOption.ConnectionPoint;
                // start the search
                searchEngene.SearchAcync(searchParams);
            }
            else
            {
                // Busy-device path: advance exactly as DeviceRefreshComplete would, but
                // synchronously, so a run of consecutive busy devices recurses once per row.
                if (_devIndex < ServersDataGridView.Rows.Count - 1)
                {
                    _devIndex++;
                    if (!_stopRefreshDevices)
                    {
                        // Continues straight away with the next row in the same pass.
                        RefreshDevice();
                    }
                    else
                    {
                        // The timer resumes the refresh once the stop flag is cleared.
                        _refreshDevicesTmr.Start();
                    }
                }
                else
                {
                    // The last row was busy: wrap to the first row and let the next tick start a
                    // new pass.
                    _devIndex = 0;
                    _refreshDevicesTmr.Start();
                }
            }
 		}

		/// ////////////////////////////////////////////////////////////
		/// <summary>
		/// Handler for the device found event during the search being performed to refresh status.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Refresh_DeviceFound(object sender, FoundEventArgs e)
		{
			// Row updates are skipped while the form is hidden, since VisibleChanged unbinds the
			// grid then and the rows are gone.
			if(this.Visible)
			{
                // Invalidated both before and after restyling, so the old and the new colours are
                // repainted.
                ServersDataGridView.InvalidateRow(_devIndex);

				// A found device gets its network colour back; a device that did not answer is
				// painted grey, which ChangeSelectionColor then reads as the silent state.
				if(e.Found)
				{
                    RefreshDeviceBackgroundColor(ServersDataGridView.Rows[_devIndex]);
				}
				else
				{
					/// device didn't respond.
                    RefreshFailedDeviceBackgroundColor(ServersDataGridView.Rows[_devIndex]);
				}
                // The selected row's style depends on the colour just set, so it is recomputed
                // after every result.
                ChangeSelectionColor();

                ServersDataGridView.InvalidateRow(_devIndex);
			}
		}

		/// ////////////////////////////////////////////////////////////
		/// <summary>
		/// The "Device Refresh" done event handler. This is invoked when a device is completed with
		/// its search operation and used to refresh the particular device, move to the next device
		/// and count rounds.
		/// </summary>
		/// <param name="Sender">object that sends us the search complete event.</param>
		/// <param name="args">Event arguments to search complete.</param>
		private void DeviceRefreshComplete(object Sender, RunWorkerCompletedEventArgs args)
		{
			// check for error
			if(args.Error != null)
			{
				// bad search.

				if(this.Visible)
				{
                    // A search that ended with an error is treated the same as a device that did
                    // not answer.
                    RefreshFailedDeviceBackgroundColor(ServersDataGridView.Rows[_devIndex]);

                    ChangeSelectionColor();
				}
			}
            // Errors from releasing are swallowed, so a single failing device cannot stop the pass
            // from moving to the next row.
            try
            {
                // Uses _deviceID, the id captured when this search started, to return the borrowed
                // connection point.
                _devManager.ReleaseDeviceConnectionPoint(_deviceID);
            }
            catch (Exception)
            {
            }
            // Not yet at the last row: step forward and either search the next device now or, if
            // an operation has begun meanwhile, give the pass back to the timer at the new row so
            // it resumes from there.
            if (_devIndex < ServersDataGridView.Rows.Count - 1)
            {
                _devIndex++;
                if (!_stopRefreshDevices)
                {
                    RefreshDevice();
                }
                else
                {
                    // The timer resumes the refresh once the stop flag is cleared.
                    _refreshDevicesTmr.Start();
                }
            }
            else
            {
                // Last row finished: wrap to row 0 and wait for the next 30 000 ms tick before
                // starting another pass.
                _devIndex = 0;
                _refreshDevicesTmr.Start();
            }
		}
		#endregion
        #region Web methods

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Get attribut value from webdocument.
        /// </summary>
        /// <param name="allWebElements">Web document.</param>
        /// <param name="elementName">Element name.</param>
        /// <param name="attributName">Attribut name.</param>
        /// <returns>Attribut value.</returns>
        private string GetAttributValue(HtmlElementCollection allWebElements, string elementName, string attributName)
        {
            // GetElementsByName can return several elements with the same name; only the first
            // one's attribute is read.
            HtmlElementCollection tempElem = allWebElements.GetElementsByName(elementName);
            if (tempElem.Count != 0)
            {
                return tempElem[0].GetAttribute(attributName);
            }
            // Callers do not catch this, so a page lacking an expected element aborts the whole
            // load or save in progress, and any fields already copied before the failure stay
            // copied.
            throw new Exception("Get attribute error. Html element not found.");
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Set attribut value of webdocument.
        /// </summary>
        /// <param name="allWebElements">Web document.</param>
        /// <param name="elementName">Element name.</param>
        /// <param name="attributName">Attribut name.</param>
        /// <param name="attributValue">Attribut value.</param>
        private void SetAttributValue(HtmlElementCollection allWebElements, string elementName, string attributName, string attributValue)
        {
            // Only the first element with this name is changed; for radio groups that share one
            // name, FindElementInCollectionAndSetAttributeValue picks the right member instead.
            HtmlElementCollection tempElem = allWebElements.GetElementsByName(elementName);
            if (tempElem.Count != 0)
            {
                tempElem[0].SetAttribute(attributName, attributValue);
            }
            else
            {
                throw new Exception("Set attribute error. Html element not found.");
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Remove link from page.
        /// </summary>
        /// <param name="allWebElements">Web document.</param>
        /// <param name="linksToRemove">Links to remove.</param>
        private void RemoveLinks(HtmlElementCollection allWebElements, List<string> linksToRemove)
        {
            // Hides each listed element through its inline style; a missing name throws from
            // SetStyleValue and ends the loop, so names after it stay visible.
            foreach (string elementName in linksToRemove)
            {
                SetStyleValue(allWebElements, elementName, "Display:none");
            }
        }


        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Set style of element.
        /// </summary>
        /// <param name="allWebElements">Web document.</param>
        /// <param name="elementName">Element name.</param>
        /// <param name="styleValue">Style..</param>
        private void SetStyleValue(HtmlElementCollection allWebElements, string elementName, string styleValue)
        {
            // Uses the collection's string indexer, which matches an element by id or name, unlike
            // the GetElementsByName lookups in the other helpers.
            HtmlElement element = allWebElements[elementName];
            if (element != null)
            {
                element.Style = styleValue;
            }
            else
            {
                throw new Exception("Set style error. Html element not found.");
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Set atribut value of element by checking other defined atribute.
        /// </summary>
        /// <param name="allWebElements">Web document.</param>
        /// <param name="elementName">Element name.</param>
        /// <param name="attributToFindElement">Attribute to find element</param>
        /// <param name="attributToFindElementValue">Attribute to find element value.</param>
        /// <param name="attributNameToSet">Attribute name to set.</param>
        /// <param name="attributValue">Attribute value.</param>
        private void FindElementInCollectionAndSetAttributeValue(HtmlElementCollection allWebElements, string elementName, string attributToFindElement, string attributToFindElementValue, string attributNameToSet, string attributValue)
        {
            // Picks one member of a group of same-named inputs, such as a radio set, by a second
            // attribute; for a protocol group it finds the input whose value is "2" and sets its
            // checked attribute.
            HtmlElementCollection tempElem = allWebElements.GetElementsByName(elementName);
            for (int i = 0; i < tempElem.Count; i++)
            {
                // Exact, case-sensitive comparison of the selector value, unlike the getter below;
                // the first matching member is updated and the search ends.
                if (tempElem[i].GetAttribute(attributToFindElement) == attributToFindElementValue)
                {
                    tempElem[i].SetAttribute(attributNameToSet, attributValue);
                    return;
                }
            }
            // Reached when no member of the group carries the wanted selector value, for example a
            // page whose radio set has no button valued "4".
            throw new Exception("Set attribute error. Html element not found.");
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Get atribut value of element by checking other defined atribute.
        /// </summary>
        /// <param name="allWebElements">Web document.</param>
        /// <param name="elementName">Element name.</param>
        /// <param name="attributToFindElement">Attribute to find element</param>
        /// <param name="attributToFindElementValue">Attribute to find element value.</param>
        /// <param name="attributName">Attribute name.</param>
        /// <returns></returns>
        private string FindElementInCollectionAndGetAttributValue(HtmlElementCollection allWebElements, string elementName, string attributToFindElement, string attributToFindElementValue, string attributName)
        {
            HtmlElementCollection tempElem = allWebElements.GetElementsByName(elementName);
            for (int i = 0; i < tempElem.Count; i++)
            {
                // Both sides are upper-cased, so the selector value matches regardless of case;
                // the first matching member's attribute is returned.
                if (tempElem[i].GetAttribute(attributToFindElement).ToUpper() == attributToFindElementValue.ToUpper())
                {
                    return tempElem[i].GetAttribute(attributName);
                }
            }
            throw new Exception("Get attribute error. Html element not found.");
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Set selected page.
        /// </summary>
        /// <param name="allWebElements">Web document.</param>
        /// <param name="currentPageName">Current page name.</param>
        private void SetCurrentPageLink(HtmlElementCollection allWebElements, string currentPageName)
        {
            // Each known page highlights its own navigation link; per-port pages build the link id
            // from _currentPortNumber, so the serial page of port 3 highlights "Port_Serial3".
            switch (currentPageName)
            {
                case ("GENERAL.HTML"):
                    {
                        // change "linkbutton" to "currentbutton" - add font formating to curent page link.
                        SetLink(allWebElements["GeneralLink"]);
                        break;
                    }
                case ("NETWORK.HTML"):
                    {
                        // change "linkbutton" to "currentbutton" - add font formating to curent page link.
                        SetLink(allWebElements["NetworkLink"]);
                        break;
                    }
                case ("PORT_SERIAL.HTML"):
                    {
                        // change "linkbutton" to "currentbutton" - add font formating to curent page link.
                        SetLink(allWebElements[string.Format("Port_Serial{0}", _currentPortNumber)]);
                        break;
                    }
                case ("PORT_NETWORK.HTML"):
                    {
                        // change "linkbutton" to "currentbutton" - add font formating to curent page link.
                        SetLink(allWebElements[string.Format("Port_Network{0}", _currentPortNumber)]);
                        break;
                    }
                case ("PORT_ADVANCED.HTML"):
                    {
                        // change "linkbutton" to "currentbutton" - add font formating to curent page link.
                        SetLink(allWebElements[string.Format("Port_Network{0}", _currentPortNumber)]);
                        break;
                    }
                case ("SAVE.HTML"):
                    {
                        // change "linkbutton" to "currentbutton" - add font formating to curent page link.
                        SetLink(allWebElements["SaveLink"]);
                        break;
                    }
                // Pages not listed here, including login and reboot, get no highlighted link and
                // no exception.
                default:
                    {
                        break;
                    }
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Set link on defined element.
        /// </summary>
        /// <param name="element">Element to set.</param>
        private void SetLink(HtmlElement element)
        {
            if (element != null)
            {
                // Rewrites the element's whole markup with "linkbutton" replaced by
                // "currentbutton", which swaps the link's class and therefore its styling; every
                // occurrence of that text in the markup is replaced.
                string tempName = element.OuterHtml;
                tempName = tempName.Replace("linkbutton", "currentbutton");
                element.OuterHtml = tempName;
            }
            else
            {
                // Thrown when the page has no link for the current page, for example no
                // "Port_Serial5" on a page built for four ports; WebBrowserDocumentCompleted does
                // not catch it.
                throw new Exception("Html element not found");
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Send password to device and logging to web.
        /// </summary>
        /// <param name="userEnteredPassword">Password to device.</param>
        public void Logging(string userEnteredPassword)
        {
            // Pauses the sweep before reading the device so both do not use its connection point
            // at once; WebBrowserDocumentCompleted clears the flag again the next time the login
            // page loads.
            _stopRefreshDevices = true;
            ConfigurationEngene engene = new ConfigurationEngene();

            // Requires a selected grid row; the password is checked against the device in that
            // row.
            string deviceID = ((DeviceInfo)ServersDataGridView.SelectedRows[0].DataBoundItem).Id;
            DeviceManager devManager = DeviceManager.GetDeviceManager();
            // A busy device only gets an information box, and the browser stays on the page it
            // shows.
            if (!devManager.IsDeviceBusy(deviceID))
            {
                IFramedCommunicationManager connectionPoint = devManager.GetDeviceConnectionPoint(deviceID);
                try
                {
                    // On failure the error is shown and _deviceConfiguration becomes null, which
                    // keeps the login page on screen because both branches below open the general
                    // page only for a non-null configuration.
                    _deviceConfiguration = engene.GetConfiguration(connectionPoint);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    _deviceConfiguration = null;
                }
                finally
                {
                    // Released in finally, so the connection point returns to the manager whether
                    // the read succeeded or threw.
                    devManager.ReleaseDeviceConnectionPoint(deviceID);
                }

                if (_isCheckPassword)
                {
                    if ((_deviceConfiguration != null)
                        && (_deviceConfiguration.GeneralSettings.Password != null))
                    {
                        // A null argument is compared as an empty string, rather than being unable
                        // to match anything.
                        if (userEnteredPassword == null)
                        {
                            userEnteredPassword = "";
                        }
                        // Ordinary case-sensitive string equality; on a mismatch nothing happens
                        // and the login page stays displayed without any message.
                        if (_deviceConfiguration.GeneralSettings.Password == userEnteredPassword)
                        {
                            // Serialises the configuration just read into a memory stream and
                            // reads that stream into _initialConfiguration, the baseline
                            // LoadFromWeb compares against when the reboot page is reached.
                            MemoryStream memoryStream = new MemoryStream();
                            ConfigurationRequest.ToStream(memoryStream, _deviceConfiguration);
                            ConfigurationRequest.FromStream(_initialConfiguration, memoryStream);

                            // Set before navigating; once the general page finishes loading,
                            // WebBrowserDocumentCompleted derives the page name again from the
                            // URL.
                            _currentPageName = "general.html".ToUpper();

                            webUIForConfigutation.Url = new Uri(SerialServerManager.UI.Common.WEB_PATH_GENERAL);
                            webUIForConfigutation.Invalidate();
                        }
                    }
                }
                else
                {
                    // Without password checking, any configuration that could be read opens the
                    // general page straight away.
                    if (_deviceConfiguration != null)
                    {
                        _currentPageName = "general.html".ToUpper();

                        webUIForConfigutation.Url = new Uri(SerialServerManager.UI.Common.WEB_PATH_GENERAL);
                        webUIForConfigutation.Invalidate();
                    }

                }
            }
            else
            {
                MessageBox.Show("Device is busy now. Try later.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Refresh login page, what is displayed in refreshRemainingTime.
        /// </summary>
        public void RefreshPage()
        {
            // Does nothing after a cancelled failed write, so the save page stays visible instead
            // of being replaced by login.
            if (!_stopRefreshPage)
            {
                // The login timer is created on first use and reused by every later call.
                if (_loginPageTmr == null)
                {
                    _loginPageTmr = new System.Windows.Forms.Timer();
                }

                // Zero or less means the wait is already over, or the user chose the search
                // screen, so the login page loads at once.
                if (0 >= _refreshRemainingTime)
                {
                    webUIForConfigutation.Url = new Uri(SerialServerManager.UI.Common.WEB_PATH_TO_LOGIN);

                    _currentPageName = "login.html".ToUpper();
                }
                else
                {
                    // Otherwise login loads after the remaining time; on the reboot path that is
                    // whatever is left of the 15 000 ms window, never less than 10 ms.
                    _loginPageTmr.Interval = _refreshRemainingTime;
                    // A handler is attached on every call that reaches this branch;
                    // RefreshToLoginPageEventHandler detaches one when it fires.
                    _loginPageTmr.Tick += new EventHandler(RefreshToLoginPageEventHandler);
                    _loginPageTmr.Start();
                }
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Refresh ti login page on timer event.
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="e"></param>
        private void RefreshToLoginPageEventHandler(object Sender, EventArgs e)
        {
            // One-shot behaviour: the timer is stopped and this handler detached before anything
            // else happens.
            _loginPageTmr.Stop();
            _loginPageTmr.Tick -= new EventHandler(RefreshToLoginPageEventHandler);

            // When this page finishes loading, WebBrowserDocumentCompleted stops the timer if it
            // is still running and lets the sweep resume.
            webUIForConfigutation.Url = new Uri(SerialServerManager.UI.Common.WEB_PATH_TO_LOGIN);

            _currentPageName = "login.html".ToUpper();
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Load data from web to dictionary.
        /// </summary>
        /// <param name="parameters">Download parameters.</param>
        public void LoadFromWeb(string parameters)
        {
            // Splits a request such as "port_network.html?3" into the page "port_network.html" and
            // port 3; a request without '?' yields only the page name, and the port stays -1.
            string[] webParameters = parameters.Split(this._urlParameterSeparator, StringSplitOptions.RemoveEmptyEntries);

            string nextPageName = webParameters[0];
            int nextPortNumber = -1;
            if (webParameters.Length > 1)
            {
                // int.Parse throws on a non-numeric port part, before any field of the current
                // page has been saved.
                nextPortNumber = int.Parse(webParameters[1]);
            }

            // Without a configuration, that is without a completed login, the call does nothing at
            // all, not even updating the current page name.
            if (_deviceConfiguration != null)
            {
                // save data
                if (_currentPageName.ToUpper() == "general.html".ToUpper())
                {
                    // The form on the page being left is copied into the configuration before the
                    // page changes, which is how edits survive navigation between pages.
                    SaveGeneralDataFromWeb(webUIForConfigutation.Document.All, _deviceConfiguration.GeneralSettings);
                }
                if (_currentPageName.ToUpper() == "network.html".ToUpper())
                {
                    SaveNetworkDataFromWeb(webUIForConfigutation.Document.All, _deviceConfiguration.NetworkSettings);
                }
                // Per-port pages are saved only when _currentPortNumber lies in
                // 1..PortsSettings.Count; with four ports, port 4 saves into index 3, while -1
                // saves nothing.
                if ((_deviceConfiguration.PortsSettings.Count >= _currentPortNumber) && (_currentPortNumber > 0))
                {
                    if (_currentPageName.ToUpper() == "port_serial.html".ToUpper())
                    {
                        SaveSerialDataFromWeb(webUIForConfigutation.Document.All, _deviceConfiguration.PortsSettings[_currentPortNumber - 1].SerialSettings);
                    }
                    if (_currentPageName.ToUpper() == "port_network.html".ToUpper())
                    {
                        SaveNetworkDataFromWeb(webUIForConfigutation.Document.All, _deviceConfiguration.PortsSettings[_currentPortNumber - 1].SocketSettings);
                    }
                    if (_currentPageName.ToUpper() == "port_advanced.html".ToUpper())
                    {
                        SaveAdvancedNetworkDataFromWeb(webUIForConfigutation.Document.All, _deviceConfiguration.PortsSettings[_currentPortNumber - 1].AdvancedSettings);
                    }
                }


                // The requested page becomes current now; WebBrowserDocumentCompleted recomputes
                // the name from the URL once that page has loaded.
                _currentPageName = nextPageName.ToUpper();
                // A port number above the device's port count is ignored and the previous port is
                // kept; -1 is never above the count, so non-port requests always reset it.
                if (nextPortNumber <= _deviceConfiguration.PortsSettings.Count)
                {
                    _currentPortNumber = nextPortNumber;
                }

                // Reaching the reboot page is the commit point: the whole edited configuration is
                // written to the device at this moment.
                if (_currentPageName.ToUpper() == "reboot.html".ToUpper())
                {
                    // save data
                    SetConfiguration();

                    // Default wait before RefreshPage returns to login, covering the device
                    // restart.
                    _refreshRemainingTime = REBOOTING_TIME_MS;

                    if (_initialConfiguration != null)
                    {
                        // The search question is asked only when the DHCP/static mode changed, or
                        // the mode stayed static and the IP address changed; StaticIP to DHCP
                        // asks, while DHCP to DHCP with a different address field does not.
                        if ((_initialConfiguration.NetworkSettings.Network_mode != _deviceConfiguration.NetworkSettings.Network_mode)
                            || ((_initialConfiguration.NetworkSettings.Network_mode == _deviceConfiguration.NetworkSettings.Network_mode) && (_initialConfiguration.NetworkSettings.Network_mode == DHCPMode.StaticIP)
                                && (_initialConfiguration.NetworkSettings.Ip_address != _deviceConfiguration.NetworkSettings.Ip_address)))
                        {
                            // reboot dialog
                            DateTime finishTimeout = DateTime.Now.AddMilliseconds(REBOOTING_TIME_MS);

                            // The deadline was taken before this question, so the time the user
                            // spends answering counts against the 15 000 ms reboot window.
                            DialogResult res = MessageBox.Show(GOTO_SEARCH_QUESTION, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (res == DialogResult.Yes)
                            {
                                // Zero makes any later RefreshPage call load the login page
                                // immediately.
                                _refreshRemainingTime = 0;

                                SplashForm splashDialog = new SplashForm();
                                // The splash waits only for what is left of the window; answering
                                // after 4 000 ms leaves about 11 000 ms.
                                splashDialog.ShowSplash(this, DEVICE_IS_REBOOTTING_MESS, (int)finishTimeout.Subtract(DateTime.Now).TotalMilliseconds);

                                // Hides this form, pauses the sweep and shows the search form.
                                SearchFormShow();
                            }
                            else
                            {
                                // Declining stores what is left of the window, floored at 10 ms:
                                // answering after 16 000 ms gives -1 000, which becomes 10.
                                _refreshRemainingTime = (int)finishTimeout.Subtract(DateTime.Now).TotalMilliseconds;
                                _refreshRemainingTime = _refreshRemainingTime > 10 ? _refreshRemainingTime : 10;
                            }
                        }
                    }
                }
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Set configuration to device.
        /// </summary>
        private void SetConfiguration()
        {
            // configure device here
            ConfigurationEngene engene = new ConfigurationEngene();
            // Targets the selected row's device; the configuration written is _deviceConfiguration
            // as edited on the pages.
            string deviceID = ((DeviceInfo)ServersDataGridView.SelectedRows[0].DataBoundItem).Id;
            DeviceManager devManager = DeviceManager.GetDeviceManager();
            // Borrowed without a busy check; the finally block below hands it back.
            IFramedCommunicationManager _connectionPoint = devManager.GetDeviceConnectionPoint(deviceID);
            try
            {

                SetConfigurationParams setConfigurationParams = new SetConfigurationParams(_connectionPoint, _deviceConfiguration);

                engene.SetConfiguration(setConfigurationParams);

                // A successful write lets RefreshPage return to the login page again after the
                // reboot wait.
                _stopRefreshPage = false;
            }
            catch (Exception ex)
            {
                // Retry releases the connection point and calls this method again, which borrows a
                // new one and tries the write once more; each retry nests one call deeper.
                if (MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Retry)
                {
                    devManager.ReleaseDeviceConnectionPoint(deviceID);
                    SetConfiguration();
                }
                else
                {
                    // Cancel blocks RefreshPage and shows the save page, so the edited
                    // configuration is kept in memory and login does not replace the save page.
                    _stopRefreshPage = true;

                    _currentPageName = "save.html".ToUpper();

                    webUIForConfigutation.Url = new Uri(SerialServerManager.UI.Common.WEB_PATH_SAVE);
                    webUIForConfigutation.Invalidate();
                }
            }
            finally
            {
                // Returns the connection point when this call ends, whether the write succeeded,
                // failed or was cancelled.
                devManager.ReleaseDeviceConnectionPoint(deviceID);
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Show search form and hide configuration form.
        /// </summary>
        private void SearchFormShow()
        {
            // The sweep stays paused while this form is hidden; VisibleChanged clears the flag
            // when the form is shown again.
            _stopRefreshDevices = true;
            this.Hide();

			// Reuses an already open MainForm when there is one and creates it otherwise, so
			// repeated searches do not open a second search form.
			Form search = Common.GetApplicationFormByName("MainForm");
			if(search == null)
			{
				search = new MainForm();
			}

            search.Show();
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Web browser document completed event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebBrowserDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // set device name
            ChangeDeviceTitleInWeb(webUIForConfigutation.Document.All, string.Format(_DEVICE_TITLE, ((DeviceInfo)ServersDataGridView.SelectedRows[0].DataBoundItem).DeviceName, ((DeviceInfo)ServersDataGridView.SelectedRows[0].DataBoundItem).IpAddress));

            // The heading has just been set on every page, login included, from the selected row.
            // The loaded page's file name is then upper-cased and split on '?' into page name and
            // optional port, the same format LoadFromWeb uses.
            string actionPageName = System.IO.Path.GetFileName(webUIForConfigutation.Url.LocalPath).ToUpper();
            string[] webParameters = actionPageName.Split(this._urlParameterSeparator, StringSplitOptions.RemoveEmptyEntries);
            if (webParameters.Length > 0)
            {
                _currentPageName = webParameters[0];
            }
            else
            {
                // An empty split result leaves no page name, so none of the page-specific branches
                // below apply.
                _currentPageName = string.Empty;
            }
            if (webParameters.Length > 1)
            {
                // int.Parse throws on a non-numeric port part of the file name.
                _currentPortNumber = int.Parse(webParameters[1]);
            }
            else
            {
                _currentPortNumber = -1;
            }

            // Highlights the link of the current page in the navigation; for a listed page whose
            // link is missing this throws.
            SetCurrentPageLink(webUIForConfigutation.Document.All, _currentPageName);

            // Hidden g_ fields receive state for the page; each one is optional and silently
            // skipped when the page does not contain it.
            HtmlElement tempElement = webUIForConfigutation.Document.All["g_CurrentPort"];
            if (tempElement != null)
            {
                tempElement.SetAttribute("VALUE", _currentPortNumber.ToString());
            }
            tempElement = webUIForConfigutation.Document.All["g_PortsCount"];
            if (tempElement != null)
            {
                // The configuration's port count is written into g_PortsCount as text.
                tempElement.SetAttribute("VALUE", _deviceConfiguration.PortsSettings.Count.ToString());
            }
            List<string> removeLinks = new List<string>();
            if ((_deviceConfiguration != null))
            {
                // For a 4-port device with _maxPortsCount 8 this collects divPort_5 through
                // divPort_8; an 8-port device collects none.
                for (int i = _deviceConfiguration.PortsSettings.Count + 1; i <= _maxPortsCount; i++)
                {
                    removeLinks.Add(string.Format("divPort_{0}", i));
                }
            }

            // Port blocks are hidden on every page except login.
            if (_currentPageName.ToUpper() != "login.html".ToUpper())
            {
                RemoveLinks(webUIForConfigutation.Document.All, removeLinks);
            }

            // login page
            if (_currentPageName.ToUpper() == "login.html".ToUpper())
            {
                // Arriving at login cancels any pending delayed return to login, so the page is
                // not loaded a second time.
                if (_loginPageTmr != null && _loginPageTmr.Enabled)
                {
                    _loginPageTmr.Stop();
                }

                ChangeLoginDeviceInfo(webUIForConfigutation.Document.All, (DeviceInfo)ServersDataGridView.SelectedRows[0].DataBoundItem);
                // Being back at login means no configuration session is holding the device, so the
                // background sweep may resume.
                _stopRefreshDevices = false;
            }

            // general page
            if (_currentPageName.ToUpper() == "general.html".ToUpper())
            {
                // Each page branch fills its form from the matching part of _deviceConfiguration;
                // these branches rely on a completed login.
                LoadGeneralDataOnWeb(webUIForConfigutation.Document.All, _deviceConfiguration.GeneralSettings);
            }
            // network page
            if (_currentPageName.ToUpper() == "network.html".ToUpper())
            {
                LoadNetworkDataOnWeb(webUIForConfigutation.Document.All, _deviceConfiguration.NetworkSettings);
            }
            // port serial page
            if (_currentPageName.ToUpper() == "port_serial.html".ToUpper())
            {
                HtmlElement webElement = webUIForConfigutation.Document.All["pageDescription"];
                if (webElement != null)
                {
                    // Sets the page heading, e.g. "Port 2 - Serial".
                    webElement.InnerText = string.Format("Port {0} - Serial", _currentPortNumber.ToString());
                }
                tempElement = webUIForConfigutation.Document.All["g_NetworkVcom"];
                // g_NetworkVcom tells the serial page whether this port's network protocol is
                // VCOM, as the text "true" or "false"; the range test keeps the index inside the
                // port list.
                if (tempElement != null && _deviceConfiguration != null && _currentPortNumber - 1 >= 0 && _currentPortNumber - 1 < _deviceConfiguration.PortsSettings.Count)
                {
                    tempElement.SetAttribute("VALUE", _deviceConfiguration.PortsSettings[_currentPortNumber - 1].SocketSettings.Network_protocol == Protocol.VCOM ? "true" : "false");
                }
                tempElement = webUIForConfigutation.Document.All["g_CurrentPortMei"];
                if (tempElement != null && _currentPortNumber - 1 >= 0 && _currentPortNumber - 1 < _deviceConfiguration.PortsSettings.Count)
                {
                    // MEI capability comes from the grid row's DeviceInfo, not from the
                    // configuration, and is written as its unsigned numeric value.
                    tempElement.SetAttribute("VALUE", Convert.ToUInt32(((DeviceInfo)ServersDataGridView.SelectedRows[0].DataBoundItem).DevicePortInfos[_currentPortNumber - 1].PortMEICapability).ToString());
                }
                tempElement = webUIForConfigutation.Document.All["g_CurrentPortMode"];
                if (tempElement != null && _currentPortNumber - 1 >= 0 && _currentPortNumber - 1 < _deviceConfiguration.PortsSettings.Count)
                {
                    // The port's serial mode is written as the unsigned number of its enum value.
                    tempElement.SetAttribute("VALUE", Convert.ToUInt32(_deviceConfiguration.PortsSettings[_currentPortNumber - 1].SerialSettings.Serial_mode).ToString());
                }
                // Fills the serial form of port _currentPortNumber from index _currentPortNumber -
                // 1.
                LoadSerialDataOnWeb(webUIForConfigutation.Document.All, _deviceConfiguration.PortsSettings[_currentPortNumber - 1].SerialSettings);
            }
            // port network page
            if (_currentPageName.ToUpper() == "port_network.html".ToUpper())
            {
                HtmlElement webElement = webUIForConfigutation.Document.All["pageDescription"];
                if (webElement != null)
                {
                    webElement.InnerText = string.Format("Port {0} - Settings", _currentPortNumber);
                }
                tempElement = webUIForConfigutation.Document.All["g_AdvancedSet"];
                // g_AdvancedSet becomes "true" when any of the eight listed advanced options of
                // this port is enabled and "false" otherwise; disconnect control and send control
                // are not part of this test.
                if (tempElement != null && _currentPortNumber - 1 >= 0 && _currentPortNumber - 1 < _deviceConfiguration.PortsSettings.Count)
                {
                    AdvancedSettings tempAdvancedSettings = _deviceConfiguration.PortsSettings[_currentPortNumber - 1].AdvancedSettings;
                    if ((OptionEnableState.True == tempAdvancedSettings.Serial_watchdog_enabled)
                        || (OptionEnableState.True == tempAdvancedSettings.Network_watchdog_enabled)
                        || (OptionEnableState.True == tempAdvancedSettings.Character_count_enabled)
                        || (OptionEnableState.True == tempAdvancedSettings.Forced_transmit_enabled)
                        || (OptionEnableState.True == tempAdvancedSettings.Intercharacter_timeout_enabled)
                        || (OptionEnableState.True == tempAdvancedSettings.Delimiter_1_enabled)
                        || (OptionEnableState.True == tempAdvancedSettings.Delimiter_2_enabled)
                        || (OptionEnableState.True == tempAdvancedSettings.Delimiter_removal))
                    {
                        tempElement.SetAttribute("VALUE", "true");
                    }
                    else
                    {
                        tempElement.SetAttribute("VALUE", "false");
                    }
                }
                // The SocketSettings overload of LoadNetworkDataOnWeb is chosen here by the
                // argument's type, so the per-port network form is filled, not the device network
                // form.
                LoadNetworkDataOnWeb(webUIForConfigutation.Document.All, _deviceConfiguration.PortsSettings[_currentPortNumber - 1].SocketSettings);
            }
            if (_currentPageName.ToUpper() == "port_advanced.html".ToUpper())
            {
                HtmlElement webElement = webUIForConfigutation.Document.All["pageDescription"];
                if (webElement != null)
                {
                    webElement.InnerText = string.Format("Port {0} - Advanced", _currentPortNumber);
                }

                // The advanced page receives the firmware version split into numbers: "10.20.30"
                // yields g_FwVerMaj 10, g_FwVerMin 20 and g_FwVerItr 30; the build label is parsed
                // but not used here.
                string firmware_version = ((DeviceInfo)ServersDataGridView.SelectedRows[0].DataBoundItem).DeviceFirmwareVersion;
                int major, minor, iteration;
                string build_label;

                this.ParseFirmwareVersion(firmware_version, out major, out minor, out iteration, out build_label);

                tempElement = webUIForConfigutation.Document.All["g_FwVerMaj"];
                if (tempElement != null)
                {
                    tempElement.SetAttribute("VALUE", major.ToString());
                }
                tempElement = webUIForConfigutation.Document.All["g_FwVerMin"];
                if (tempElement != null)
                {
                    tempElement.SetAttribute("VALUE", minor.ToString());
                }
                tempElement = webUIForConfigutation.Document.All["g_FwVerItr"];
                if (tempElement != null)
                {
                    tempElement.SetAttribute("VALUE", iteration.ToString());
                }

                LoadAdvancedNetworkDataOnWeb(webUIForConfigutation.Document.All, _deviceConfiguration.PortsSettings[_currentPortNumber - 1].AdvancedSettings);
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Change device title name to selected device name and IP.
        /// </summary>
        /// <param name="allWebElements">Web document.</param>
        /// <param name="deviceName">Device = name.</param>
        private void ChangeDeviceTitleInWeb(HtmlElementCollection allWebElements, string deviceName)
        {
            // A missing DeviceName element is ignored, unlike in the Set/Get helpers, so pages
            // without a heading still load.
            HtmlElement webElement = allWebElements["DeviceName"];
            if (webElement != null)
            {
                webElement.InnerText = deviceName;
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Change login device information on web.
        /// </summary>
        /// <param name="allWebElements">Web document.</param>
        /// <param name="devInfo">Device information.</param>
        private void ChangeLoginDeviceInfo(HtmlElementCollection allWebElements, DeviceInfo devInfo)
        {
            HtmlElement webElement = allWebElements["DeviceInfo"];
            if (webElement != null)
            {
                // Fills the info block with the five device values in the order _DEVICE_INFO
                // expects them.
                webElement.InnerText = string.Format(_DEVICE_INFO, devInfo.ProductModelNumber, devInfo.DeviceFirmwareVersion, devInfo.DeviceHardwareVersion, devInfo.MacAddress, devInfo.LinkStatus);
            }
        }
        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Load general data from web.
        /// </summary>
        /// <param name="allWebElements">Web document.</param>
        /// <param name="generalOptions">Configutation file.</param>
        private void LoadGeneralDataOnWeb(HtmlElementCollection allWebElements, GeneralSettings generalOptions)
        {
            // Throws through SetAttributValue when the page lacks the server name field.
            SetAttributValue(allWebElements, ConfigurationRequest.server_name, "VALUE", generalOptions.Server_name);

            // The password checkbox and both password fields are filled only while a password
            // change is pending, so after a fresh login they keep the page's defaults.
            if (generalOptions.IsPasswordChanged)
            {
                SetAttributValue(allWebElements, ConfigurationRequest.optPassword, "CHECKED", generalOptions.IsPasswordChanged.ToString());
            }

            if (generalOptions.IsPasswordChanged)
            {
                // The same new password goes into both the entry and the confirmation field.
                SetAttributValue(allWebElements, ConfigurationRequest.change_password, "VALUE", generalOptions.NewPassword);
                SetAttributValue(allWebElements, ConfigurationRequest.confirm_password, "VALUE", generalOptions.NewPassword);
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Save general data from web.
        /// </summary>
        /// <param name="allWebElements">Web elements collection.</param>
        /// <param name="generalOptions">SavegeneralOptions.</param>
        private void SaveGeneralDataFromWeb(HtmlElementCollection allWebElements, GeneralSettings generalOptions)
        {
            // Reads the general form back, the reverse of LoadGeneralDataOnWeb.
            generalOptions.Server_name = GetAttributValue(allWebElements, ConfigurationRequest.server_name, "VALUE");

            // bool.Parse accepts "True" and "False" in any letter case and throws on anything
            // else, including an empty attribute value.
            generalOptions.IsPasswordChanged = bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.optPassword, "CHECKED"));

            // The new password is read only when the checkbox is checked; otherwise the earlier
            // NewPassword stays in the object untouched.
            if (generalOptions.IsPasswordChanged)
            {
                generalOptions.NewPassword = GetAttributValue(allWebElements, ConfigurationRequest.change_password, "VALUE");
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Filling web form with network data.
        /// </summary>
        /// <param name="allWebElements">Web elements collection.</param>
        /// <param name="networkOptions">Network options.</param>
        private void LoadNetworkDataOnWeb(HtmlElementCollection allWebElements, NetworkSettings networkOptions)
        {
            // Address, subnet mask and gateway are written as text whatever the mode.
            SetAttributValue(allWebElements, ConfigurationRequest.ip_address, "VALUE", networkOptions.Ip_address);
            SetAttributValue(allWebElements, ConfigurationRequest.subnet_mask, "VALUE", networkOptions.Subnet_mask);
            SetAttributValue(allWebElements, ConfigurationRequest.default_gateway, "VALUE", networkOptions.Default_gateway);
            // The DHCP box is touched only in DHCP mode; in static mode it keeps whatever state
            // the page defines.
            if (networkOptions.Network_mode == DHCPMode.DHCP)
            {
                SetAttributValue(allWebElements, ConfigurationRequest.network_mode, "CHECKED", networkOptions.Network_mode.ToString());
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Save network data from web.
        /// </summary>
        /// <param name="allWebElements">Web elements collection.</param>
        /// <param name="networkOptions">Network options.</param>
        private void SaveNetworkDataFromWeb(HtmlElementCollection allWebElements, NetworkSettings networkOptions)
        {
            networkOptions.Ip_address = GetAttributValue(allWebElements, ConfigurationRequest.ip_address, "VALUE");
            networkOptions.Subnet_mask = GetAttributValue(allWebElements, ConfigurationRequest.subnet_mask, "VALUE");
            networkOptions.Default_gateway = GetAttributValue(allWebElements, ConfigurationRequest.default_gateway, "VALUE");
            // Compared case-insensitively with "True": a checked box selects DHCP, and anything
            // else, including "False", selects StaticIP.
            if (GetAttributValue(allWebElements, ConfigurationRequest.network_mode, "CHECKED").ToUpper() == true.ToString().ToUpper())
            {
                networkOptions.Network_mode = DHCPMode.DHCP;
            }
            else
            {
                networkOptions.Network_mode = DHCPMode.StaticIP;
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Load network data on web.
        /// </summary>
        /// <param name="allWebElements">Web elements collection.</param>
        /// <param name="networkOptions">Network options.</param>
        private void LoadNetworkDataOnWeb(HtmlElementCollection allWebElements, SocketSettings networkOptions)
        {
            // Every address field is filled first, whatever the protocol or mode, so sections the
            // page may hide still carry the stored values; each call throws if its element is
            // missing.
            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_1, "value", networkOptions.Connection_filter_address_1);
            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_2, "value", networkOptions.Connection_filter_address_2);
            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_3, "value", networkOptions.Connection_filter_address_3);
            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_4, "value", networkOptions.Connection_filter_address_4);
            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_low_1, "value", networkOptions.Connection_filter_address_low_1);
            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_high_1, "value", networkOptions.Connection_filter_address_high_1);
            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_low_2, "value", networkOptions.Connection_filter_address_low_2);
            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_high_2, "value", networkOptions.Connection_filter_address_high_2);
            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_low_3, "value", networkOptions.Connection_filter_address_low_3);
            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_high_3, "value", networkOptions.Connection_filter_address_high_3);
            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_low_4, "value", networkOptions.Connection_filter_address_low_4);
            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_high_4, "value", networkOptions.Connection_filter_address_high_4);

            SetAttributValue(allWebElements, ConfigurationRequest.connect_to_address, "value", networkOptions.Connect_to_address);
            // Listen and connect ports are written here for all modes and again below inside their
            // own mode.
            SetAttributValue(allWebElements, ConfigurationRequest.listen_on_port, "value", networkOptions.Listen_on_port.ToString());
            SetAttributValue(allWebElements, ConfigurationRequest.connect_to_port, "value", networkOptions.Connect_to_port.ToString());

            SetAttributValue(allWebElements, ConfigurationRequest.send_to_address_1, "value", networkOptions.Send_to_address_1);
            // Per-entry UDP port fields start as "0"; only enabled entries get their real port
            // further down, so a disabled entry shows 0.
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_port_1, "value", "0");
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_address_2, "value", networkOptions.Send_to_address_2);
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_port_2, "value", "0");
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_address_3, "value", networkOptions.Send_to_address_3);
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_port_3, "value", "0");
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_address_4, "value", networkOptions.Send_to_address_4);
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_port_4, "value", "0");
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_address_low_1, "value", networkOptions.Send_to_address_low_1);
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_address_high_1, "value", networkOptions.Send_to_address_high_1);
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_range_port_1, "value", "0");
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_address_low_2, "value", networkOptions.Send_to_address_low_2);
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_address_high_2, "value", networkOptions.Send_to_address_high_2);
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_range_port_2, "value", "0");
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_address_low_3, "value", networkOptions.Send_to_address_low_3);
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_address_high_3, "value", networkOptions.Send_to_address_high_3);
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_range_port_3, "value", "0");
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_address_low_4, "value", networkOptions.Send_to_address_low_4);
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_address_high_4, "value", networkOptions.Send_to_address_high_4);
            SetAttributValue(allWebElements, ConfigurationRequest.send_to_range_port_4, "value", "0");

            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_1, "value", networkOptions.Receive_from_address_1);
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_port_1, "value", "0");
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_2, "value", networkOptions.Receive_from_address_2);
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_port_2, "value", "0");
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_3, "value", networkOptions.Receive_from_address_3);
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_port_3, "value", "0");
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_4, "value", networkOptions.Receive_from_address_4);
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_port_4, "value", "0");
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_low_1, "value", networkOptions.Receive_from_address_low_1);
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_high_1, "value", networkOptions.Receive_from_address_high_1);
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_port_1, "value", "0");
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_low_2, "value", networkOptions.Receive_from_address_low_2);
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_high_2, "value", networkOptions.Receive_from_address_high_2);
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_port_2, "value", "0");
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_low_3, "value", networkOptions.Receive_from_address_low_3);
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_high_3, "value", networkOptions.Receive_from_address_high_3);
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_port_3, "value", "0");
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_low_4, "value", networkOptions.Receive_from_address_low_4);
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_high_4, "value", networkOptions.Receive_from_address_high_4);
            SetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_port_4, "value", "0");

            // The protocol decides which radio to check: TCP value 1, UDP 2, VCOM 3 and anything
            // else 4, the same numbering SaveNetworkDataFromWeb reads back.
            if (networkOptions.Network_protocol == Protocol.TCP)
            {
                FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.network_protocol, "value", "1", "checked", true.ToString());

            }
            else if (networkOptions.Network_protocol == Protocol.UDP)
            {
                FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.network_protocol, "value", "2", "checked", true.ToString());
            }
            else if (networkOptions.Network_protocol == Protocol.VCOM)
            {
                FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.network_protocol, "value", "3", "checked", true.ToString());
            }
            else
            {
                FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.network_protocol, "value", "4", "checked", true.ToString());
            }

            // PAIRED shares TCP's client and server options.
            if (networkOptions.Network_protocol == Protocol.TCP || networkOptions.Network_protocol == Protocol.PAIRED)
            {
                // Client mode checks tcp_mode radio 1; any other mode checks radio 2.
                if (networkOptions.Tcp_mode == TcpConnectionMode.Client)
                {
                    FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.tcp_mode, "value", "1", "checked", true.ToString());
                }
                else
                {
                    FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.tcp_mode, "value", "2", "checked", true.ToString());
                }

                if (networkOptions.Tcp_mode == TcpConnectionMode.Client)
                {
                    // Client mode also fills the connect port and picks the connect-on radio: 1
                    // for Startup, 2 for anything else.
                    SetAttributValue(allWebElements, ConfigurationRequest.connect_to_port, "value", networkOptions.Connect_to_port.ToString());
                    if (networkOptions.Connect_on == ConnectOn.Startup)
                    {
                        FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.connect_on, "value", "1", "checked", true.ToString());
                    }
                    else
                    {
                        FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.connect_on, "value", "2", "checked", true.ToString());
                    }
                }

                if (networkOptions.Tcp_mode == TcpConnectionMode.Server)
                {
                    // Server mode fills listening port and client limit, then the filter mode
                    // radio: 1 for None, 2 for IPAddress, 3 for anything else.
                    SetAttributValue(allWebElements, ConfigurationRequest.listen_on_port, "value", networkOptions.Listen_on_port.ToString());
                    SetAttributValue(allWebElements, ConfigurationRequest.maximum_clients, "value", networkOptions.Maximum_clients.ToString());
                    if (networkOptions.Connection_filter_mode == ConnectionFilterMode.None)
                    {
                        FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.connection_filter_mode, "value", "1", "checked", true.ToString());
                    }
                    else if (networkOptions.Connection_filter_mode == ConnectionFilterMode.IPAddress)
                    {
                        FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.connection_filter_mode, "value", "2", "checked", true.ToString());
                    }
                    else
                    {
                        FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.connection_filter_mode, "value", "3", "checked", true.ToString());
                    }


                    // Only the checkboxes of the active filter mode are ticked, and only for
                    // enabled entries; the other boxes keep the page default.
                    if (networkOptions.Connection_filter_mode == ConnectionFilterMode.IPAddress)
                    {
                        if (networkOptions.Connection_filter_enabled_1 == OptionEnableState.True)
                        {
                            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_enabled_1, "checked", networkOptions.Connection_filter_enabled_1.ToString());
                        }
                        if (networkOptions.Connection_filter_enabled_2 == OptionEnableState.True)
                        {
                            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_enabled_2, "checked", networkOptions.Connection_filter_enabled_2.ToString());
                        }
                        if (networkOptions.Connection_filter_enabled_3 == OptionEnableState.True)
                        {
                            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_enabled_3, "checked", networkOptions.Connection_filter_enabled_3.ToString());
                        }
                        if (networkOptions.Connection_filter_enabled_4 == OptionEnableState.True)
                        {
                            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_enabled_4, "checked", networkOptions.Connection_filter_enabled_4.ToString());
                        }
                    }
                    if (networkOptions.Connection_filter_mode == ConnectionFilterMode.IPAddressRange)
                    {
                        if (networkOptions.Connection_filter_range_enabled_1 == OptionEnableState.True)
                        {
                            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_range_enabled_1, "checked", networkOptions.Connection_filter_range_enabled_1.ToString());
                        }
                        if (networkOptions.Connection_filter_range_enabled_2 == OptionEnableState.True)
                        {
                            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_range_enabled_2, "checked", networkOptions.Connection_filter_range_enabled_2.ToString());
                        }
                        if (networkOptions.Connection_filter_range_enabled_3 == OptionEnableState.True)
                        {
                            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_range_enabled_3, "checked", networkOptions.Connection_filter_range_enabled_3.ToString());
                        }
                        if (networkOptions.Connection_filter_range_enabled_4 == OptionEnableState.True)
                        {
                            SetAttributValue(allWebElements, ConfigurationRequest.connection_filter_range_enabled_4, "checked", networkOptions.Connection_filter_range_enabled_4.ToString());
                        }
                    }
                }
            }

            // UDP send side: mode radio 1 for Nobody, 2 for Broadcast, 3 for Unicast and 4 for
            // anything else.
            if (networkOptions.Network_protocol == Protocol.UDP)
            {
                if (networkOptions.Send_to_mode == UDPSendReceiveMode.Nobody)
                {
                    FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.send_to_mode, "value", "1", "checked", true.ToString());
                }
                else if (networkOptions.Send_to_mode == UDPSendReceiveMode.Broadcast)
                {
                    FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.send_to_mode, "value", "2", "checked", true.ToString());
                }
                else if (networkOptions.Send_to_mode == UDPSendReceiveMode.Unicast)
                {
                    FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.send_to_mode, "value", "3", "checked", true.ToString());
                }
                else
                {
                    FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.send_to_mode, "value", "4", "checked", true.ToString());
                }

                // Broadcast uses a single shared send port.
                if (networkOptions.Send_to_mode == UDPSendReceiveMode.Broadcast)
                {
                    SetAttributValue(allWebElements, ConfigurationRequest.send_to_port, "value", networkOptions.Send_to_port.ToString());
                }

                // Unicast: each enabled entry gets its box ticked and its real port in place of
                // the "0" written earlier.
                if (networkOptions.Send_to_mode == UDPSendReceiveMode.Unicast)
                {
                    if (networkOptions.Send_to_enabled_1 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_enabled_1, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_port_1, "value", networkOptions.Send_to_port_1.ToString());
                    }
                    if (networkOptions.Send_to_enabled_2 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_enabled_2, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_port_2, "value", networkOptions.Send_to_port_2.ToString());
                    }
                    if (networkOptions.Send_to_enabled_3 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_enabled_3, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_port_3, "value", networkOptions.Send_to_port_3.ToString());
                    }
                    if (networkOptions.Send_to_enabled_4 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_enabled_4, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_port_4, "value", networkOptions.Send_to_port_4.ToString());
                    }
                }

                // UnicastRange follows the same pattern for the four address ranges and their
                // ports.
                if (networkOptions.Send_to_mode == UDPSendReceiveMode.UnicastRange)
                {
                    if (networkOptions.Send_to_range_enabled_1 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_range_enabled_1, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_range_port_1, "value", networkOptions.Send_to_range_port_1.ToString());

                    }
                    if (networkOptions.Send_to_range_enabled_2 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_range_enabled_2, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_range_port_2, "value", networkOptions.Send_to_range_port_2.ToString());
                    }
                    if (networkOptions.Send_to_range_enabled_3 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_range_enabled_3, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_range_port_3, "value", networkOptions.Send_to_range_port_3.ToString());
                    }
                    if (networkOptions.Send_to_range_enabled_4 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_range_enabled_4, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.send_to_range_port_4, "value", networkOptions.Send_to_range_port_4.ToString());
                    }
                }

                // The receive side mirrors the send side with the same radio numbering and the
                // same per-mode fields.
                if (networkOptions.Receive_from_mode == UDPSendReceiveMode.Nobody)
                {
                    FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.receive_from_mode, "value", "1", "checked", true.ToString());
                }
                else if (networkOptions.Receive_from_mode == UDPSendReceiveMode.Broadcast)
                {
                    FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.receive_from_mode, "value", "2", "checked", true.ToString());
                }
                else if (networkOptions.Receive_from_mode == UDPSendReceiveMode.Unicast)
                {
                    FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.receive_from_mode, "value", "3", "checked", true.ToString());
                }
                else
                {
                    FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.receive_from_mode, "value", "4", "checked", true.ToString());
                }

                // Broadcast receive uses one shared port; the unicast and range blocks below tick
                // only enabled entries.
                if (networkOptions.Receive_from_mode == UDPSendReceiveMode.Broadcast)
                {
                    SetAttributValue(allWebElements, ConfigurationRequest.receive_from_port, "value", networkOptions.Receive_from_port.ToString());
                }
                if (networkOptions.Receive_from_mode == UDPSendReceiveMode.Unicast)
                {
                    if (networkOptions.Receive_from_enabled_1 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_enabled_1, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_port_1, "value", networkOptions.Receive_from_port_1.ToString());
                    }
                    if (networkOptions.Receive_from_enabled_2 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_enabled_2, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_port_2, "value", networkOptions.Receive_from_port_2.ToString());
                    }
                    if (networkOptions.Receive_from_enabled_3 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_enabled_3, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_port_3, "value", networkOptions.Receive_from_port_3.ToString());
                    }
                    if (networkOptions.Receive_from_enabled_4 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_enabled_4, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_port_4, "value", networkOptions.Receive_from_port_4.ToString());
                    }
                }

                if (networkOptions.Receive_from_mode == UDPSendReceiveMode.UnicastRange)
                {
                    if (networkOptions.Receive_from_range_enabled_1 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_enabled_1, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_port_1, "value", networkOptions.Receive_from_range_port_1.ToString());
                    }
                    if (networkOptions.Receive_from_range_enabled_2 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_enabled_2, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_port_2, "value", networkOptions.Receive_from_range_port_2.ToString());
                    }
                    if (networkOptions.Receive_from_range_enabled_3 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_enabled_3, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_port_3, "value", networkOptions.Receive_from_range_port_3.ToString());
                    }
                    if (networkOptions.Receive_from_range_enabled_4 == OptionEnableState.True)
                    {
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_enabled_4, "checked", true.ToString());
                        SetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_port_4, "value", networkOptions.Receive_from_range_port_4.ToString());
                    }
                }
            }
        }
        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Save networt data from web.
        /// </summary>
        /// <param name="allWebElements">Web elements collection.</param>
        /// <param name="networkOptions">Network options.</param>
        private void SaveNetworkDataFromWeb(HtmlElementCollection allWebElements, SocketSettings networkOptions)
        {
            // Converts port text to UInt16; non-numeric text or a value outside 0 to 65535 makes
            // the converter throw, which aborts the save with the earlier fields already written.
            UInt16Converter uint16Converter = new UInt16Converter();

            // Radios 1, 2 and 3 are tested in turn; when none of them is checked the protocol
            // becomes PAIRED, matching radio 4 on load.
            if (FindElementInCollectionAndGetAttributValue(allWebElements, ConfigurationRequest.network_protocol, "value", "1", "checked").ToUpper() == true.ToString().ToUpper())
            {
                networkOptions.Network_protocol = Protocol.TCP;
            }
            else if (FindElementInCollectionAndGetAttributValue(allWebElements, ConfigurationRequest.network_protocol, "value", "2", "checked").ToUpper() == true.ToString().ToUpper())
            {
                networkOptions.Network_protocol = Protocol.UDP;
            }
            else if (FindElementInCollectionAndGetAttributValue(allWebElements, ConfigurationRequest.network_protocol, "value", "3", "checked").ToUpper() == true.ToString().ToUpper())
            {
                networkOptions.Network_protocol = Protocol.VCOM;
            }
            else
            {
                networkOptions.Network_protocol = Protocol.PAIRED;
            }

            if (networkOptions.Network_protocol == Protocol.TCP || networkOptions.Network_protocol == Protocol.PAIRED)
            {
                // tcp_mode radio 1 means Client; anything else means Server.
                if (FindElementInCollectionAndGetAttributValue(allWebElements, ConfigurationRequest.tcp_mode, "value", "1", "checked").ToUpper() == true.ToString().ToUpper())
                {
                    networkOptions.Tcp_mode = TcpConnectionMode.Client;
                }
                else
                {
                    networkOptions.Tcp_mode = TcpConnectionMode.Server;
                }

                if (networkOptions.Tcp_mode == TcpConnectionMode.Client)
                {
                    // Client fields are read only in client mode, so server fields keep their
                    // previous values, and the server block below works the same way in reverse.
                    networkOptions.Connect_to_address = GetAttributValue(allWebElements, ConfigurationRequest.connect_to_address, "value");
                    networkOptions.Connect_to_port = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.connect_to_port, "value"));
                    // Connect-on radio 1 means Startup; anything else means Data.
                    if (FindElementInCollectionAndGetAttributValue(allWebElements, ConfigurationRequest.connect_on, "value", "1", "checked").ToUpper() == true.ToString().ToUpper())
                    {
                        networkOptions.Connect_on = ConnectOn.Startup;
                    }
                    else
                    {
                        networkOptions.Connect_on = ConnectOn.Data;
                    }
                }

                if (networkOptions.Tcp_mode == TcpConnectionMode.Server)
                {
                    networkOptions.Listen_on_port = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.listen_on_port, "value"));
                    // byte.Parse limits the client count to 0 to 255 and throws on any other text.
                    networkOptions.Maximum_clients = byte.Parse(GetAttributValue(allWebElements, ConfigurationRequest.maximum_clients, "value"));
                    // Here the checked value goes through bool.Parse directly, so it must read as
                    // "True" or "False" or the save aborts.
                    if (bool.Parse(FindElementInCollectionAndGetAttributValue(allWebElements, ConfigurationRequest.connection_filter_mode, "value", "1", "checked")))
                    {
                        networkOptions.Connection_filter_mode = ConnectionFilterMode.None;
                    }
                    else if (bool.Parse(FindElementInCollectionAndGetAttributValue(allWebElements, ConfigurationRequest.connection_filter_mode, "value", "2", "checked")))
                    {
                        networkOptions.Connection_filter_mode = ConnectionFilterMode.IPAddress;
                    }
                    else
                    {
                        networkOptions.Connection_filter_mode = ConnectionFilterMode.IPAddressRange;
                    }


                    // For each of the four filter entries a ticked box stores the flag and the
                    // address, while an unticked box clears only the flag and keeps the old
                    // address.
                    if (networkOptions.Connection_filter_mode == ConnectionFilterMode.IPAddress)
                    {
                        if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_enabled_1, "checked")))
                        {
                            networkOptions.Connection_filter_enabled_1 = OptionEnableState.True;
                            networkOptions.Connection_filter_address_1 = GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_1, "value");
                        }
                        else
                        {
                            networkOptions.Connection_filter_enabled_1 = OptionEnableState.False;
                        }
                        if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_enabled_2, "checked")))
                        {
                            networkOptions.Connection_filter_enabled_2 = OptionEnableState.True;
                            networkOptions.Connection_filter_address_2 = GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_2, "value");
                        }
                        else
                        {
                            networkOptions.Connection_filter_enabled_2 = OptionEnableState.False;
                        }
                        if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_enabled_3, "checked")))
                        {
                            networkOptions.Connection_filter_enabled_3 = OptionEnableState.True;
                            networkOptions.Connection_filter_address_3 = GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_3, "value");
                        }
                        else
                        {
                            networkOptions.Connection_filter_enabled_3 = OptionEnableState.False;
                        }
                        if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_enabled_4, "checked")))
                        {
                            networkOptions.Connection_filter_enabled_4 = OptionEnableState.True;
                            networkOptions.Connection_filter_address_4 = GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_4, "value");
                        }
                        else
                        {
                            networkOptions.Connection_filter_enabled_4 = OptionEnableState.False;
                        }
                    }
                    // Range entries follow the same rule, storing both the low and the high
                    // address only when ticked.
                    if (networkOptions.Connection_filter_mode == ConnectionFilterMode.IPAddressRange)
                    {
                        if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_range_enabled_1, "checked")))
                        {
                            networkOptions.Connection_filter_range_enabled_1 = OptionEnableState.True;
                            networkOptions.Connection_filter_address_low_1 = GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_low_1, "value");
                            networkOptions.Connection_filter_address_high_1 = GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_high_1, "value");
                        }
                        else
                        {
                            networkOptions.Connection_filter_range_enabled_1 = OptionEnableState.False;
                        }
                        if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_range_enabled_2, "checked")))
                        {
                            networkOptions.Connection_filter_range_enabled_2 = OptionEnableState.True;
                            networkOptions.Connection_filter_address_low_2 = GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_low_2, "value");
                            networkOptions.Connection_filter_address_high_2 = GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_high_2, "value");
                        }
                        else
                        {
                            networkOptions.Connection_filter_range_enabled_2 = OptionEnableState.False;
                        }
                        if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_range_enabled_3, "checked")))
                        {
                            networkOptions.Connection_filter_range_enabled_3 = OptionEnableState.True;
                            networkOptions.Connection_filter_address_low_3 = GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_low_3, "value");
                            networkOptions.Connection_filter_address_high_3 = GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_high_3, "value");
                        }
                        else
                        {
                            networkOptions.Connection_filter_range_enabled_3 = OptionEnableState.False;
                        }
                        if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_range_enabled_4, "checked")))
                        {
                            networkOptions.Connection_filter_range_enabled_4 = OptionEnableState.True;
                            networkOptions.Connection_filter_address_low_4 = GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_low_4, "value");
                            networkOptions.Connection_filter_address_high_4 = GetAttributValue(allWebElements, ConfigurationRequest.connection_filter_address_high_4, "value");
                        }
                        else
                        {
                            networkOptions.Connection_filter_range_enabled_4 = OptionEnableState.False;
                        }
                    }
                }
            }

            // UDP settings are read only for UDP, so a TCP or VCOM port keeps whatever UDP values
            // it had.
            if (networkOptions.Network_protocol == Protocol.UDP)
            {

                // Send mode: the first checked of radios 1 to 3 wins, and with none checked the
                // mode becomes UnicastRange.
                if (FindElementInCollectionAndGetAttributValue(allWebElements, ConfigurationRequest.send_to_mode, "value", "1", "checked").ToUpper() == true.ToString().ToUpper())
                {
                    networkOptions.Send_to_mode = UDPSendReceiveMode.Nobody;
                }
                else if (FindElementInCollectionAndGetAttributValue(allWebElements, ConfigurationRequest.send_to_mode, "value", "2", "checked").ToUpper() == true.ToString().ToUpper())
                {
                    networkOptions.Send_to_mode = UDPSendReceiveMode.Broadcast;
                }
                else if (FindElementInCollectionAndGetAttributValue(allWebElements, ConfigurationRequest.send_to_mode, "value", "3", "checked").ToUpper() == true.ToString().ToUpper())
                {
                    networkOptions.Send_to_mode = UDPSendReceiveMode.Unicast;
                }
                else
                {
                    networkOptions.Send_to_mode = UDPSendReceiveMode.UnicastRange;
                }

                if (networkOptions.Send_to_mode == UDPSendReceiveMode.Broadcast)
                {
                    // Broadcast reads the single shared send port.
                    networkOptions.Send_to_port = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.send_to_port, "value"));
                }
                // Unicast entries: enabled ones store address and port, disabled ones only their
                // flag.
                if (networkOptions.Send_to_mode == UDPSendReceiveMode.Unicast)
                {
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.send_to_enabled_1, "checked")))
                    {
                        networkOptions.Send_to_enabled_1 = OptionEnableState.True;
                        networkOptions.Send_to_address_1 = GetAttributValue(allWebElements, ConfigurationRequest.send_to_address_1, "value");
                        networkOptions.Send_to_port_1 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.send_to_port_1, "value"));
                    }
                    else
                    {
                        networkOptions.Send_to_enabled_1 = OptionEnableState.False;
                    }
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.send_to_enabled_2, "checked")))
                    {
                        networkOptions.Send_to_enabled_2 = OptionEnableState.True;
                        networkOptions.Send_to_address_2 = GetAttributValue(allWebElements, ConfigurationRequest.send_to_address_2, "value");
                        networkOptions.Send_to_port_2 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.send_to_port_2, "value"));
                    }
                    else
                    {
                        networkOptions.Send_to_enabled_2 = OptionEnableState.False;
                    }
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.send_to_enabled_3, "checked")))
                    {
                        networkOptions.Send_to_enabled_3 = OptionEnableState.True;
                        networkOptions.Send_to_address_3 = GetAttributValue(allWebElements, ConfigurationRequest.send_to_address_3, "value");
                        networkOptions.Send_to_port_3 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.send_to_port_3, "value"));
                    }
                    else
                    {
                        networkOptions.Send_to_enabled_3 = OptionEnableState.False;
                    }
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.send_to_enabled_4, "checked")))
                    {
                        networkOptions.Send_to_enabled_4 = OptionEnableState.True;
                        networkOptions.Send_to_address_4 = GetAttributValue(allWebElements, ConfigurationRequest.send_to_address_4, "value");
                        networkOptions.Send_to_port_4 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.send_to_port_4, "value"));
                    }
                    else
                    {
                        networkOptions.Send_to_enabled_4 = OptionEnableState.False;
                    }
                }
                // Range entries likewise store low address, high address and port only when
                // enabled.
                if (networkOptions.Send_to_mode == UDPSendReceiveMode.UnicastRange)
                {
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.send_to_range_enabled_1, "checked")))
                    {
                        networkOptions.Send_to_range_enabled_1 = OptionEnableState.True;
                        networkOptions.Send_to_address_low_1 = GetAttributValue(allWebElements, ConfigurationRequest.send_to_address_low_1, "value");
                        networkOptions.Send_to_address_high_1 = GetAttributValue(allWebElements, ConfigurationRequest.send_to_address_high_1, "value");
                        networkOptions.Send_to_range_port_1 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.send_to_range_port_1, "value"));
                    }
                    else
                    {
                        networkOptions.Send_to_range_enabled_1 = OptionEnableState.False;
                    }
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.send_to_range_enabled_2, "checked")))
                    {
                        networkOptions.Send_to_range_enabled_2 = OptionEnableState.True;
                        networkOptions.Send_to_address_low_2 = GetAttributValue(allWebElements, ConfigurationRequest.send_to_address_low_2, "value");
                        networkOptions.Send_to_address_high_2 = GetAttributValue(allWebElements, ConfigurationRequest.send_to_address_high_2, "value");
                        networkOptions.Send_to_range_port_2 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.send_to_range_port_2, "value"));
                    }
                    else
                    {
                        networkOptions.Send_to_range_enabled_2 = OptionEnableState.False;
                    }
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.send_to_range_enabled_3, "checked")))
                    {
                        networkOptions.Send_to_range_enabled_3 = OptionEnableState.True;
                        networkOptions.Send_to_address_low_3 = GetAttributValue(allWebElements, ConfigurationRequest.send_to_address_low_3, "value");
                        networkOptions.Send_to_address_high_3 = GetAttributValue(allWebElements, ConfigurationRequest.send_to_address_high_3, "value");
                        networkOptions.Send_to_range_port_3 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.send_to_range_port_3, "value"));
                    }
                    else
                    {
                        networkOptions.Send_to_range_enabled_3 = OptionEnableState.False;
                    }
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.send_to_range_enabled_4, "checked")))
                    {
                        networkOptions.Send_to_range_enabled_4 = OptionEnableState.True;
                        networkOptions.Send_to_address_low_4 = GetAttributValue(allWebElements, ConfigurationRequest.send_to_address_low_4, "value");
                        networkOptions.Send_to_address_high_4 = GetAttributValue(allWebElements, ConfigurationRequest.send_to_address_high_4, "value");
                        networkOptions.Send_to_range_port_4 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.send_to_range_port_4, "value"));
                    }
                    else
                    {
                        networkOptions.Send_to_range_enabled_4 = OptionEnableState.False;
                    }
                }

                // Receive mode uses the same four-way choice as the send mode, falling back to
                // UnicastRange.
                if (FindElementInCollectionAndGetAttributValue(allWebElements, ConfigurationRequest.receive_from_mode, "value", "1", "checked").ToUpper() == true.ToString().ToUpper())
                {
                    networkOptions.Receive_from_mode = UDPSendReceiveMode.Nobody;
                }
                else if (FindElementInCollectionAndGetAttributValue(allWebElements, ConfigurationRequest.receive_from_mode, "value", "2", "checked").ToUpper() == true.ToString().ToUpper())
                {
                    networkOptions.Receive_from_mode = UDPSendReceiveMode.Broadcast;
                }
                else if (FindElementInCollectionAndGetAttributValue(allWebElements, ConfigurationRequest.receive_from_mode, "value", "3", "checked").ToUpper() == true.ToString().ToUpper())
                {
                    networkOptions.Receive_from_mode = UDPSendReceiveMode.Unicast;
                }
                else
                {
                    networkOptions.Receive_from_mode = UDPSendReceiveMode.UnicastRange;
                }
                if (networkOptions.Receive_from_mode == UDPSendReceiveMode.Broadcast)
                {
                    // Broadcast receive reads its single shared port.
                    networkOptions.Receive_from_port = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_port, "value"));
                }
                // Unicast receive entries store address and port only when their box is ticked.
                if (networkOptions.Receive_from_mode == UDPSendReceiveMode.Unicast)
                {
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_enabled_1, "checked")))
                    {
                        networkOptions.Receive_from_enabled_1 = OptionEnableState.True;
                        networkOptions.Receive_from_address_1 = GetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_1, "value");
                        networkOptions.Receive_from_port_1 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_port_1, "value"));
                    }
                    else
                    {
                        networkOptions.Receive_from_enabled_1 = OptionEnableState.False;
                    }
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_enabled_2, "checked")))
                    {
                        networkOptions.Receive_from_enabled_2 = OptionEnableState.True;
                        networkOptions.Receive_from_address_2 = GetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_2, "value");
                        networkOptions.Receive_from_port_2 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_port_2, "value"));
                    }
                    else
                    {
                        networkOptions.Receive_from_enabled_2 = OptionEnableState.False;
                    }
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_enabled_3, "checked")))
                    {
                        networkOptions.Receive_from_enabled_3 = OptionEnableState.True;
                        networkOptions.Receive_from_address_3 = GetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_3, "value");
                        networkOptions.Receive_from_port_3 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_port_3, "value"));
                    }
                    else
                    {
                        networkOptions.Receive_from_enabled_3 = OptionEnableState.False;
                    }
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_enabled_4, "checked")))
                    {
                        networkOptions.Receive_from_enabled_4 = OptionEnableState.True;
                        networkOptions.Receive_from_address_4 = GetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_4, "value");
                        networkOptions.Receive_from_port_4 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_port_4, "value"));
                    }
                    else
                    {
                        networkOptions.Receive_from_enabled_4 = OptionEnableState.False;
                    }
                }
                // Range receive entries store low, high and port only when their box is ticked.
                if (networkOptions.Receive_from_mode == UDPSendReceiveMode.UnicastRange)
                {
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_enabled_1, "checked")))
                    {
                        networkOptions.Receive_from_range_enabled_1 = OptionEnableState.True;
                        networkOptions.Receive_from_address_low_1 = GetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_low_1, "value");
                        networkOptions.Receive_from_address_high_1 = GetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_high_1, "value");
                        networkOptions.Receive_from_range_port_1 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_port_1, "value"));
                    }
                    else
                    {
                        networkOptions.Receive_from_range_enabled_1 = OptionEnableState.False;
                    }
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_enabled_2, "checked")))
                    {
                        networkOptions.Receive_from_range_enabled_2 = OptionEnableState.True;
                        networkOptions.Receive_from_address_low_2 = GetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_low_2, "value");
                        networkOptions.Receive_from_address_high_2 = GetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_high_2, "value");
                        networkOptions.Receive_from_range_port_2 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_port_2, "value"));
                    }
                    else
                    {
                        networkOptions.Receive_from_range_enabled_2 = OptionEnableState.False;
                    }
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_enabled_3, "checked")))
                    {
                        networkOptions.Receive_from_range_enabled_3 = OptionEnableState.True;
                        networkOptions.Receive_from_address_low_3 = GetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_low_3, "value");
                        networkOptions.Receive_from_address_high_3 = GetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_high_3, "value");
                        networkOptions.Receive_from_range_port_3 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_port_3, "value"));
                    }
                    else
                    {
                        networkOptions.Receive_from_range_enabled_3 = OptionEnableState.False;
                    }
                    if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_enabled_4, "checked")))
                    {
                        networkOptions.Receive_from_range_enabled_4 = OptionEnableState.True;
                        networkOptions.Receive_from_address_low_4 = GetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_low_4, "value");
                        networkOptions.Receive_from_address_high_4 = GetAttributValue(allWebElements, ConfigurationRequest.receive_from_address_high_4, "value");
                        networkOptions.Receive_from_range_port_4 = (UInt16)uint16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.receive_from_range_port_4, "value"));
                    }
                    else
                    {
                        networkOptions.Receive_from_range_enabled_4 = OptionEnableState.False;
                    }
                }
            }
        }
        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Load serial data of web form.
        /// </summary>
        /// <param name="allWebElements">Web elements collection.</param>
        /// <param name="serialOptions">Serial options.</param>
        private void LoadSerialDataOnWeb(HtmlElementCollection allWebElements, SerialSettings serialOptions)
        {
            SetAttributValue(allWebElements, ConfigurationRequest.port_description, "VALUE", serialOptions.Port_description);
            // Serial mode, baud rate and data bits are written as their integer enum values, which
            // SaveSerialDataFromWeb reads back through Int32Converter and casts.
            SetAttributValue(allWebElements, ConfigurationRequest.serial_mode, "VALUE", ((int)serialOptions.Serial_mode).ToString());
            SetAttributValue(allWebElements, ConfigurationRequest.baudrate, "VALUE", ((int)serialOptions.Baud_rate).ToString());
            SetAttributValue(allWebElements, ConfigurationRequest.databits, "VALUE", ((int)serialOptions.Data_bits).ToString());
            // Stop bits travel as their enum description text and come back through
            // GetEnumByDescription, so the page's option values must equal those descriptions.
            SetAttributValue(allWebElements, ConfigurationRequest.stopbits, "VALUE", SerialServerManager.Messages.Common.GetEnumsDescription(serialOptions.Stop_bits));
            // Parity and flow control travel as enum member names and come back through
            // Enum.Parse, which here compares names case-sensitively.
            SetAttributValue(allWebElements, ConfigurationRequest.parity, "VALUE", serialOptions.Parity.ToString());
            SetAttributValue(allWebElements, ConfigurationRequest.flow_control, "VALUE", serialOptions.Flow_control.ToString());
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Save serial data from web form.
        /// </summary>
        /// <param name="allWebElements">Web elements collection.</param>
        /// <param name="serialOptions">Serial options.</param>
        private void SaveSerialDataFromWeb(HtmlElementCollection allWebElements, SerialSettings serialOptions)
        {
            // Int32Converter throws on non-numeric text; the cast to each enum type then accepts
            // any integer the page supplies.
            Int32Converter i32Converter = new Int32Converter();

            serialOptions.Port_description = GetAttributValue(allWebElements, ConfigurationRequest.port_description, "VALUE");
            serialOptions.Serial_mode = (SerialPortMode)i32Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.serial_mode, "VALUE"));
            serialOptions.Baud_rate = (BaudRate)i32Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.baudrate, "VALUE"));
            serialOptions.Data_bits = (DataBits)i32Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.databits, "VALUE"));
            serialOptions.Stop_bits = (StopBits)SerialServerManager.Messages.Common.GetEnumByDescription(typeof(StopBits), GetAttributValue(allWebElements, ConfigurationRequest.stopbits, "VALUE"));
            serialOptions.Parity = (Parity)Enum.Parse(typeof(Parity), GetAttributValue(allWebElements, ConfigurationRequest.parity, "VALUE"));
            serialOptions.Flow_control = (FlowControl)Enum.Parse(typeof(FlowControl), GetAttributValue(allWebElements, ConfigurationRequest.flow_control, "VALUE"));
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Load advanced network data on web.
        /// </summary>
        /// <param name="allWebElements">Web elements collection.</param>
        /// <param name="advancedOptions">Advanced options.</param>
        private void LoadAdvancedNetworkDataOnWeb(HtmlElementCollection allWebElements, AdvancedSettings advancedOptions)
        {
            // Checkboxes are ticked only for enabled options, while the numeric values are written
            // whether the option is enabled or not.
            if (advancedOptions.Disconnect_control_enabled == OptionEnableState.True)
            {
                SetAttributValue(allWebElements, ConfigurationRequest.disconnect_control_enabled, "checked", advancedOptions.Disconnect_control_enabled.ToString());
            }

            if (advancedOptions.Network_watchdog_enabled == OptionEnableState.True)
            {
                SetAttributValue(allWebElements, ConfigurationRequest.network_watchdog_enabled, "checked", advancedOptions.Network_watchdog_enabled.ToString());
            }
            SetAttributValue(allWebElements, ConfigurationRequest.network_watchdog, "value", advancedOptions.Network_watchdog.ToString());
            // Network watchdog mode radio 1 is connection idle and 2 is keep-alive; any other mode
            // leaves both radios in the page's default state.
            if (advancedOptions.Network_watchdog_mode == EPANetworkWatchdogMode.ECFG_PANW_CONNECTION_IDLE)
            {
                FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.network_watchdog_mode, "value", "1", "checked", true.ToString());
            }
            else if (advancedOptions.Network_watchdog_mode == EPANetworkWatchdogMode.ECFG_PANW_KEEPALIVE)
            {
                FindElementInCollectionAndSetAttributeValue(allWebElements, ConfigurationRequest.network_watchdog_mode, "value", "2", "checked", true.ToString());
            }

            if (advancedOptions.Serial_watchdog_enabled == OptionEnableState.True)
            {
                SetAttributValue(allWebElements, ConfigurationRequest.serial_watchdog_enabled, "checked", advancedOptions.Serial_watchdog_enabled.ToString());
            }
            SetAttributValue(allWebElements, ConfigurationRequest.serial_watchdog, "value", advancedOptions.Serial_watchdog.ToString());

            if (advancedOptions.Send_control_enabled == OptionEnableState.True)
            {
                SetAttributValue(allWebElements, ConfigurationRequest.send_control_enabled, "checked", advancedOptions.Send_control_enabled.ToString());
            }

            if (advancedOptions.Character_count_enabled == OptionEnableState.True)
            {
                SetAttributValue(allWebElements, ConfigurationRequest.character_count_enabled, "checked", advancedOptions.Character_count_enabled.ToString());
            }
            SetAttributValue(allWebElements, ConfigurationRequest.character_count, "value", advancedOptions.Character_count.ToString());

            if (advancedOptions.Forced_transmit_enabled == OptionEnableState.True)
            {
                SetAttributValue(allWebElements, ConfigurationRequest.forced_transmit_enabled, "checked", advancedOptions.Forced_transmit_enabled.ToString());
            }
            SetAttributValue(allWebElements, ConfigurationRequest.forced_transmit, "value", advancedOptions.Forced_transmit.ToString());

            if (advancedOptions.Intercharacter_timeout_enabled == OptionEnableState.True)
            {
                SetAttributValue(allWebElements, ConfigurationRequest.intercharacter_timeout_enabled, "checked", advancedOptions.Intercharacter_timeout_enabled.ToString());
            }
            SetAttributValue(allWebElements, ConfigurationRequest.intercharacter_timeout, "value", advancedOptions.Intercharacter_timeout.ToString());

            if (advancedOptions.Delimiter_1_enabled == OptionEnableState.True)
            {
                SetAttributValue(allWebElements, ConfigurationRequest.delimiter_1_enabled, "checked", advancedOptions.Delimiter_1_enabled.ToString());
            }
            // Delimiters are written as the decimal value of their byte.
            SetAttributValue(allWebElements, ConfigurationRequest.delimiter_1, "value", advancedOptions.Delimiter_1.ToString());

            if (advancedOptions.Delimiter_2_enabled == OptionEnableState.True)
            {
                SetAttributValue(allWebElements, ConfigurationRequest.delimiter_2_enabled, "checked", advancedOptions.Delimiter_2_enabled.ToString());
            }
            SetAttributValue(allWebElements, ConfigurationRequest.delimiter_2, "value", advancedOptions.Delimiter_2.ToString());

            if (advancedOptions.Delimiter_removal == OptionEnableState.True)
            {
                SetAttributValue(allWebElements, ConfigurationRequest.delimiter_removal, "checked", advancedOptions.Delimiter_removal.ToString());
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Save advanced network data from web form.
        /// </summary>
        /// <param name="allWebElements">Web elements collection.</param>
        /// <param name="advancedOptions">Advanced options.</param>
        private void SaveAdvancedNetworkDataFromWeb(HtmlElementCollection allWebElements, AdvancedSettings advancedOptions)
        {
            // The UInt16 converter handles watchdog times, counts and timeouts; the byte converter
            // handles the two delimiters, which must be 0 to 255.
            UInt16Converter u16Converter = new UInt16Converter();
            ByteConverter byteConverter = new ByteConverter();

            if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.disconnect_control_enabled, "checked")))
            {
                advancedOptions.Disconnect_control_enabled = OptionEnableState.True;
            }
            else
            {
                advancedOptions.Disconnect_control_enabled = OptionEnableState.False;
            }

            // When the network watchdog is enabled its time and mode are read; when disabled only
            // the flag changes and the stored time and mode remain.
            if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.network_watchdog_enabled, "checked")))
            {
                advancedOptions.Network_watchdog_enabled = OptionEnableState.True;

                advancedOptions.Network_watchdog = (UInt16)u16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.network_watchdog, "value"));

                // If neither mode radio reads as checked, the previously stored mode is kept.
                if (FindElementInCollectionAndGetAttributValue(allWebElements, ConfigurationRequest.network_watchdog_mode, "value", "1", "checked").ToUpper() == true.ToString().ToUpper())
                {
                    advancedOptions.Network_watchdog_mode = EPANetworkWatchdogMode.ECFG_PANW_CONNECTION_IDLE;
                }
                else if (FindElementInCollectionAndGetAttributValue(allWebElements, ConfigurationRequest.network_watchdog_mode, "value", "2", "checked").ToUpper() == true.ToString().ToUpper())
                {
                    advancedOptions.Network_watchdog_mode = EPANetworkWatchdogMode.ECFG_PANW_KEEPALIVE;
                }
            }
            else
            {
                advancedOptions.Network_watchdog_enabled = OptionEnableState.False;
            }



            // Each remaining enable box follows the same pattern: ticked stores the flag and its
            // value, unticked stores only the flag.
            if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.serial_watchdog_enabled, "checked")))
            {
                advancedOptions.Serial_watchdog_enabled = OptionEnableState.True;

                advancedOptions.Serial_watchdog = (UInt16)u16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.serial_watchdog, "value"));
            }
            else
            {
                advancedOptions.Serial_watchdog_enabled = OptionEnableState.False;
            }

            if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.send_control_enabled, "checked")))
            {
                advancedOptions.Send_control_enabled = OptionEnableState.True;
            }
            else
            {
                advancedOptions.Send_control_enabled = OptionEnableState.False;
            }

            if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.character_count_enabled, "checked")))
            {
                advancedOptions.Character_count_enabled = OptionEnableState.True;
                advancedOptions.Character_count = (UInt16)u16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.character_count, "value"));
            }
            else
            {
                advancedOptions.Character_count_enabled = OptionEnableState.False;
            }

            if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.forced_transmit_enabled, "checked")))
            {
                advancedOptions.Forced_transmit_enabled = OptionEnableState.True;
                advancedOptions.Forced_transmit = (UInt16)u16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.forced_transmit, "value"));
            }
            else
            {
                advancedOptions.Forced_transmit_enabled = OptionEnableState.False;
            }

            if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.intercharacter_timeout_enabled, "checked")))
            {
                advancedOptions.Intercharacter_timeout_enabled = OptionEnableState.True;
                advancedOptions.Intercharacter_timeout = (UInt16)u16Converter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.intercharacter_timeout, "value"));
            }
            else
            {
                advancedOptions.Intercharacter_timeout_enabled = OptionEnableState.False;
            }

            if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.delimiter_1_enabled, "checked")))
            {
                advancedOptions.Delimiter_1_enabled = OptionEnableState.True;
                // The delimiter text must be a number from 0 to 255, or the converter throws and
                // the save aborts.
                advancedOptions.Delimiter_1 = (byte)byteConverter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.delimiter_1, "value"));

            }
            else
            {
                advancedOptions.Delimiter_1_enabled = OptionEnableState.False;
            }

            if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.delimiter_2_enabled, "checked")))
            {
                advancedOptions.Delimiter_2_enabled = OptionEnableState.True;
                advancedOptions.Delimiter_2 = (byte)byteConverter.ConvertFromString(GetAttributValue(allWebElements, ConfigurationRequest.delimiter_2, "value"));
            }
            else
            {
                advancedOptions.Delimiter_2_enabled = OptionEnableState.False;
            }

            if (bool.Parse(GetAttributValue(allWebElements, ConfigurationRequest.delimiter_removal, "checked")))
            {
                advancedOptions.Delimiter_removal = OptionEnableState.True;
            }
            else
            {
                advancedOptions.Delimiter_removal = OptionEnableState.False;
            }
        }

        #endregion
        #region Toolstrip event handlers

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Open configuration from file, device have to be choosen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void openToolStripButton_Click(object sender, EventArgs e)
        {
            // Paused before the dialog opens, so no sweep can use the device while a file may be
            // sent to it.
            _stopRefreshDevices = true;

            OpenFileDialog ofd = new OpenFileDialog();
            PrivateLabel p = PrivateLabel.GetPrivateLabel();
            // The starting folder is the software name's Configuration folder under the user's
            // documents folder; it is created on first use.
            string initialPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + p.SoftwareName + Path.DirectorySeparatorChar + "Configuration";
            if (!System.IO.Directory.Exists(initialPath))
            {
                System.IO.Directory.CreateDirectory(initialPath);
            }

            ofd.InitialDirectory = initialPath;

            ofd.CheckFileExists = true;
            ofd.Filter = "VESR90x Configuration Files (*.cfg)|*.cfg";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Opened read-only and closed by the inner finally on every path.
                    Stream newOpenStream = new FileStream(ofd.FileName, FileMode.Open, FileAccess.Read);
                    try
                    {
                        // Direct mode sends the file to the device at once, without involving the
                        // web pages.
                        if (!_isConfigOnWebUI)
                        {
                            ConfigurationRequest configurationRequest = new ConfigurationRequest();
                            ConfigurationRequest.FromStream(configurationRequest, newOpenStream);

                            ConfigurationEngene engene = new ConfigurationEngene();
                            string deviceID = ((DeviceInfo)ServersDataGridView.SelectedRows[0].DataBoundItem).Id;
                            DeviceManager devManager = DeviceManager.GetDeviceManager();
                            IFramedCommunicationManager connectionPoint = devManager.GetDeviceConnectionPoint(deviceID);
                            try
                            {
                                SetConfigurationParams setConfigurationParams = new SetConfigurationParams(connectionPoint, configurationRequest);
                                engene.SetConfiguration(setConfigurationParams);
                            }
                            finally
                            {
                                devManager.ReleaseDeviceConnectionPoint(deviceID);
                            }
                        }
                        else
                        {
                            // Web mode needs a logged-in session, recognised by the current page
                            // not being the login page.
                            if (_currentPageName.ToUpper() != "Login.html".ToUpper())
                            {
                                ConfigurationRequest currentPortPortConfiguration = new ConfigurationRequest(newOpenStream);
                                // A file is accepted only with the device's exact port count; a
                                // 2-port file for a 4-port device is refused with both counts in
                                // the warning.
                                if (_deviceConfiguration.PortsSettings.Count == currentPortPortConfiguration.PortsSettings.Count)
                                {
                                    // Replaces the working configuration without writing it to the
                                    // device; the change reaches the device only when the reboot
                                    // page is reached.
                                    _deviceConfiguration = currentPortPortConfiguration;

                                    Uri url = webUIForConfigutation.Url;
                                    // Reassigning the current URL reloads the page, so
                                    // WebBrowserDocumentCompleted refills the form from the
                                    // configuration just loaded.
                                    webUIForConfigutation.Url = url;
                                    webUIForConfigutation.Invalidate();

                                    MessageBox.Show("Configuration successfully loaded.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                else
                                {
                                    MessageBox.Show(string.Format("This configuration can not be used with selected device, ports count are not equals.\r\nDevice ports count is {0}. Loading configuration ports count is {1}. Please select correct configuration file.", _deviceConfiguration.PortsSettings.Count, currentPortPortConfiguration.PortsSettings.Count),
                                                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }
                            else
                            {
                                MessageBox.Show("To load configuration from file first login to the device.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }

                    }
                    finally
                    {
                        newOpenStream.Close();
                        // The sweep resumes after the file operation, whether it succeeded or
                        // threw.
                        _stopRefreshDevices = false;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure opening, parsing or sending the file ends up in this single
                    // error box.
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Save configuration to file, device have to be choosen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveToolStripButton_Click(object sender, EventArgs e)
        {
            _stopRefreshDevices = true;

            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                PrivateLabel p = PrivateLabel.GetPrivateLabel();
                // Uses the same default folder as Open Cfg, creating it if needed.
                string initialPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + p.SoftwareName + Path.DirectorySeparatorChar + "Configuration";
                if (!System.IO.Directory.Exists(initialPath))
                {
                    System.IO.Directory.CreateDirectory(initialPath);
                }

                saveFileDialog.InitialDirectory = initialPath;

                saveFileDialog.AddExtension = true;
                // With AddExtension and this DefaultExt, a name typed without an extension is
                // saved with ".cfg" appended.
                saveFileDialog.DefaultExt = "cfg";
                saveFileDialog.Filter = "VESR90x Configuration Files (*.cfg)|*.cfg";
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    if (!_isConfigOnWebUI)
                    {
                        ConfigurationEngene engene = new ConfigurationEngene();
                        string deviceID = ((DeviceInfo)ServersDataGridView.SelectedRows[0].DataBoundItem).Id;
                        DeviceManager devManager = DeviceManager.GetDeviceManager();
                        IFramedCommunicationManager connectionPoint = devManager.GetDeviceConnectionPoint(deviceID);
                        try
                        {
                            // Direct mode reads the current configuration from the device and
                            // writes that to the file; edits made on the pages are not included.
                            ConfigurationRequest configurationRequest = engene.GetConfiguration(connectionPoint);
                            // FileMode.Create overwrites an existing file of the same name.
                            Stream newSaveStream = new FileStream(saveFileDialog.FileName, FileMode.Create);
                            try
                            {
                                ConfigurationRequest.ToStream(newSaveStream, configurationRequest);
                            }
                            finally
                            {
                                newSaveStream.Flush();
                                newSaveStream.Close();
                            }
                        }
                        finally
                        {
                            // The connection point is returned even when reading the device or
                            // writing the file fails.
                            devManager.ReleaseDeviceConnectionPoint(deviceID);
                            _stopRefreshDevices = false;
                        }
                    }
                    else
                    {
                        if (_currentPageName.ToUpper() != "Login.html".ToUpper())
                        {
                            Stream newSaveStream = new FileStream(saveFileDialog.FileName, FileMode.Create);
                            try
                            {
                                // Passes the current page and port as the next page, e.g.
                                // "NETWORK.HTML?-1", so LoadFromWeb stores the visible form into
                                // _deviceConfiguration while page and port stay as they were.
                                LoadFromWeb(_currentPageName + _urlParameterSeparator[0] + _currentPortNumber.ToString());
                                // The file receives the whole in-memory configuration, including
                                // edits from every page visited during this login.
                                ConfigurationRequest.ToStream(newSaveStream, _deviceConfiguration);

                                MessageBox.Show("Configuration was successfully saved", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            catch (Exception ex)
                            {
                                // Errors are reported here, and the finally block still flushes
                                // and closes the stream.
                                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            finally
                            {
                                newSaveStream.Flush();
                                newSaveStream.Close();
                            }
                        }
                        else
                        {
                            MessageBox.Show("To save device configuration to the file first login to the device.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Show search form and hide configuration form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void searchToolStripButton_Click(object sender, EventArgs e)
        {
            SearchFormShow();
        }
        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Upgrade firmware of the selected device.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void upgradeToolStripButton_Click(object sender, EventArgs e)
        {
            _stopRefreshDevices = true;

            UpgradeDlg updgradeDlg = new UpgradeDlg(((DeviceInfo)ServersDataGridView.SelectedRows[0].DataBoundItem).Id);
            updgradeDlg.ShowDialog();
            // After a completed upgrade the upgraded device's row is probed at once, and the
            // current page reloads 500 ms later through the reload timer.
            if (updgradeDlg.FWUpgradeCompleted)
            {
                // Points the sweep at the selected row, so RefreshDevice probes the upgraded
                // device first.
                _devIndex = ServersDataGridView.SelectedRows[0].Index;

                RefreshDevice();
                _RefreshWebPageTimer.Start();
            }

            // Cleared after the dialog closes; a pass started above then continues through the
            // following rows.
            _stopRefreshDevices = false;
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Add port in selected device, device have to be choosen. Max port count is 8.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void addToolStripButton_Click(object sender, EventArgs e)
        {
            _stopRefreshDevices = true;
            AddPortDlg addPortDlg = new AddPortDlg(((DeviceInfo)ServersDataGridView.SelectedRows[0].DataBoundItem).Id);
            addPortDlg.ShowDialog();
            // Repaints the grid after the dialog so changes it made can show.
            ServersDataGridView.Invalidate();
            _stopRefreshDevices = false;
        }
        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Remove port in selected device, device have to be choosen. Remaining one port.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void removeToolStripButton_Click(object sender, EventArgs e)
        {
            _stopRefreshDevices = true;
            DeletePortDlg deletePortDlg = new DeletePortDlg();
            deletePortDlg.ShowDialog();
            ServersDataGridView.Invalidate();

            _stopRefreshDevices = false;
        }
        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Launch diagnostic tool, device have to be choosen. Diagnostic tool is disabled for serial connected devices.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void diagnisticToolStripButton_Click(object sender, EventArgs e)
        {
            string deviceID = ((DeviceInfo)ServersDataGridView.SelectedRows[0].DataBoundItem).Id;
            DeviceManager devManager = DeviceManager.GetDeviceManager();
            IFramedCommunicationManager _connectionPoint = devManager.GetDeviceConnectionPoint(deviceID);
            // The connection type is read and the connection point returned immediately, before
            // any dialog opens.
            ConnectionType conType = _connectionPoint.ConnectionType;
            devManager.ReleaseDeviceConnectionPoint(deviceID);

            // Devices reached over a serial link get an explanation instead of the diagnostic
            // dialog.
            if (conType == ConnectionType.Serial)
            {
                MessageBox.Show("Diagnostics are not available when connected via the serial port. To access this feature, reconnect to the device via the network.", "Diagnostic Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
            _stopRefreshDevices = true;
            // The diagnostic dialog opens only when the device manager knows at least one device.
            if (DeviceManager.GetDeviceManager().DevicesIdCollection.Count > 0)
            {
                DiagnosticDlg diag = new DiagnosticDlg(((DeviceInfo)ServersDataGridView.SelectedRows[0].DataBoundItem).Id);
                diag.ShowDialog();
            }
            else
            {
                MessageBox.Show("No devices were found.", "Diagnostic Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            _stopRefreshDevices = false;


            }
        }


        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Form close event, exit application.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfigurationScreen_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing this window ends the whole application, even while the search form exists.
            Application.Exit();
        }
        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Visible form event, update data grid and navigate to login page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfigurationScreen_VisibleChanged(object sender, EventArgs e)
        {
            if ((sender as Form) != null)
            {
                if ((sender as Form).Visible)
                {
                    // Binding the device list raises DataSourceChanged, which sets row colours and
                    // the column layout.
                    ServersDataGridView.DataSource = DeviceManager.GetDeviceManager().GetDevicesInfo();

                    // Sizes the top pane to the header plus at most three rows plus 4 pixels: a
                    // 25-pixel header and 22-pixel rows give 25 + 4 + 66 = 95 for five devices.
                    int headerHeight = ServersDataGridView.Columns[0].HeaderCell.Size.Height;
                    int totalHeight = headerHeight + 4;
                    for (int i = 0; i < ServersDataGridView.Rows.Count && i < 3; i++)
                    {
                        totalHeight += ServersDataGridView.Rows[i].Height;
                    }
                    splitContainer1.SplitterDistance = totalHeight;

                    // Each time the form becomes visible it starts at the login page, and the next
                    // statement hands this form to page script as the browser's scripting object.
                    webUIForConfigutation.Url = new Uri(SerialServerManager.UI.Common.WEB_PATH_TO_LOGIN);
                    // This hooks the C# and JScript ways of calling methods to each other 
                    webUIForConfigutation.ObjectForScripting = this;

                    // The sweep resumes once the grid is bound again.
                    _stopRefreshDevices = false;

                    
                }
                else
                {
                    // Unbinding while hidden empties the grid, which is why the sweep handlers
                    // skip row updates while the form is invisible.
                    ServersDataGridView.DataSource = null;
                }
            }
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Data grid view selection changed - navigate to login page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ServersDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Choosing another row always returns to login, so each device needs its own password
            // before its pages open.
            _currentPageName = "Login.html".ToUpper();

            webUIForConfigutation.Url = new Uri(SerialServerManager.UI.Common.WEB_PATH_TO_LOGIN);
            webUIForConfigutation.Invalidate();

            // Restyles the rows so the newly selected one gets its selection colours and the bold
            // font.
            ChangeSelectionColor();
        }

        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Change font and background color of selected row.
        /// </summary>
        private void ChangeSelectionColor()
        {
            // Resets every row to the regular font first, so only the current selection ends up
            // bold.
            foreach (DataGridViewRow dgvRow in ServersDataGridView.Rows)
            {
                dgvRow.DefaultCellStyle.Font = _rowFont;
            }

            if (ServersDataGridView.SelectedRows.Count > 0)
            {
                //selected device
                if (ServersDataGridView.SelectedRows[0].DefaultCellStyle.BackColor != this._nonresponsiveNotSelected)
                {
                    // A row that is not grey takes its colours from DifferentNetwork; a grey row,
                    // marked silent by the sweep, keeps the grey palette.
                    DeviceInfo deviceInfo = (DeviceInfo)ServersDataGridView.SelectedRows[0].DataBoundItem;
                    if (deviceInfo.DifferentNetwork == true)
                    {
                        ServersDataGridView.SelectedRows[0].DefaultCellStyle.BackColor = this._differentNetworkNotSelected;
                        ServersDataGridView.SelectedRows[0].DefaultCellStyle.SelectionBackColor = this._differentNetworkSelected;
                        ServersDataGridView.SelectedRows[0].DefaultCellStyle.ForeColor = this._differentNetworkNotSelectedForeground;
                        ServersDataGridView.SelectedRows[0].DefaultCellStyle.SelectionForeColor = this._differentNetworkSelectedForeground;
                    }
                    else
                    {
                        ServersDataGridView.SelectedRows[0].DefaultCellStyle.BackColor = this._sameNetworkNotSelected;
                        ServersDataGridView.SelectedRows[0].DefaultCellStyle.SelectionBackColor = this._sameNetworkSelected;
                        ServersDataGridView.SelectedRows[0].DefaultCellStyle.ForeColor = this._SameNetworkNotSelectedForeground;
                        ServersDataGridView.SelectedRows[0].DefaultCellStyle.SelectionForeColor = this._SameNetworkSelectedForeground;
                    }
                }
                else
                {
                    // Silent row: grey background pair with the black text values.
                    ServersDataGridView.SelectedRows[0].DefaultCellStyle.BackColor = this._nonresponsiveNotSelected;
                    ServersDataGridView.SelectedRows[0].DefaultCellStyle.SelectionBackColor = this._nonresponsiveSelected;
                    ServersDataGridView.SelectedRows[0].DefaultCellStyle.ForeColor = this._differentNetworkNotSelectedForeground;
                    ServersDataGridView.SelectedRows[0].DefaultCellStyle.SelectionForeColor = this._differentNetworkSelectedForeground;
                }

                // The selected row is the only one set to bold.
                ServersDataGridView.SelectedRows[0].DefaultCellStyle.Font = _selectedRowFont;
            }
        }
        /// ///////////////////////////////////////////////////////////
        /// <summary>
        /// Set background colors of the rows and layout of the columns.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ServersDataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            // remove unused VCPorts
            int maxPortsCount = 0;
            // Next display position to hand out; columns are placed left to right in the order of
            // the loops below.
            int displayIndex = 0;
            foreach (DataGridViewRow dgvRow in ServersDataGridView.Rows)
            {
                DeviceInfo deviceInfo = (DeviceInfo)dgvRow.DataBoundItem;
                // Tracks the largest port count among the listed devices, which decides how many
                // GridPort columns are shown.
                if (deviceInfo.PortsNumber > maxPortsCount)
                {
                    maxPortsCount = deviceInfo.PortsNumber;
                }

                // Initial colouring reflects only the network; the sweep later turns silent
                // devices grey.
                if (deviceInfo.DifferentNetwork == true)
                {
                    dgvRow.DefaultCellStyle.BackColor = this._differentNetworkNotSelected;
                }
                else
                {
                    dgvRow.DefaultCellStyle.BackColor = this._sameNetworkNotSelected;
                }

                // Non-selected rows get a new regular font; this reads SelectedRows[0], so a row
                // has to be selected when the source is bound.
                if (ServersDataGridView.SelectedRows[0].Index != dgvRow.Index)
                {
                    dgvRow.DefaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
                }
            }

            foreach (DataGridViewColumn col in ServersDataGridView.Columns)
            {
                // Visible columns are MACAddress, DeviceName and IPAddress (compared
                // case-insensitively) plus GridPort1 to GridPortN for N up to the largest port
                // count; with a maximum of 2, GridPort3 to GridPort8 are hidden. Every other
                // column is hidden here, Filler included.
                if (col.DataPropertyName.ToUpper() == "MACAddress".ToUpper() ||
                    col.DataPropertyName.ToUpper() == "DeviceName".ToUpper() ||
                    col.DataPropertyName.ToUpper() == "IPAddress".ToUpper() ||
                    (col.DataPropertyName.ToUpper() == "GridPort1".ToUpper() && maxPortsCount >= 1) ||
                    (col.DataPropertyName.ToUpper() == "GridPort2".ToUpper() && maxPortsCount >= 2) ||
                    (col.DataPropertyName.ToUpper() == "GridPort3".ToUpper() && maxPortsCount >= 3) ||
                    (col.DataPropertyName.ToUpper() == "GridPort4".ToUpper() && maxPortsCount >= 4) ||
                    (col.DataPropertyName.ToUpper() == "GridPort5".ToUpper() && maxPortsCount >= 5) ||
                    (col.DataPropertyName.ToUpper() == "GridPort6".ToUpper() && maxPortsCount >= 6) ||
                    (col.DataPropertyName.ToUpper() == "GridPort7".ToUpper() && maxPortsCount >= 7) ||
                    (col.DataPropertyName.ToUpper() == "GridPort8".ToUpper() && maxPortsCount >= 8)
                    )
                {
                    col.Visible = true;
                }
                else
                {
                    col.Visible = false;
                }
            }

            // The following loops assign positions in a fixed order: MAC 0, server name 1,
            // connection 2, then port columns by number, then Filler; hidden port columns still
            // take a position.
            foreach (DataGridViewColumn col in ServersDataGridView.Columns)
            {
                if (col.DataPropertyName.ToUpper() == "MACAddress".ToUpper())
                {
                    col.DisplayIndex = displayIndex;
                    displayIndex++;
                    col.HeaderText = "MAC Address";
                    col.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                }

            }
            foreach (DataGridViewColumn col in ServersDataGridView.Columns)
            {
                if (col.DataPropertyName.ToUpper() == "DeviceName".ToUpper())
                {
                    col.DisplayIndex = displayIndex;
                    displayIndex++;
                    col.HeaderText = "Server Name";
                    col.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                    // Server name is the only column set to sort automatically.
                    col.SortMode = DataGridViewColumnSortMode.Automatic;
                }
            }
            foreach (DataGridViewColumn col in ServersDataGridView.Columns)
            {
                if (col.DataPropertyName.ToUpper() == "IPAddress".ToUpper())
                {
                    col.DisplayIndex = displayIndex;
                    displayIndex++;
                    col.HeaderText = "Connection";
                    col.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            foreach (DataGridViewColumn col in ServersDataGridView.Columns)
            {
                // Port columns are matched by exact property name, unlike the first three columns.
                if (col.DataPropertyName == "GridPort1")
                {
                    col.DisplayIndex = displayIndex;
                    displayIndex++;
                    col.HeaderText = "Port 1";
                    col.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            foreach (DataGridViewColumn col in ServersDataGridView.Columns)
            {
                if (col.DataPropertyName == "GridPort2")
                {
                    col.DisplayIndex = displayIndex;
                    displayIndex++;
                    col.HeaderText = "Port 2";
                    col.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            foreach (DataGridViewColumn col in ServersDataGridView.Columns)
            {
                if (col.DataPropertyName == "GridPort3")
                {
                    col.DisplayIndex = displayIndex;
                    displayIndex++;
                    col.HeaderText = "Port 3";
                    col.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            foreach (DataGridViewColumn col in ServersDataGridView.Columns)
            {
                if (col.DataPropertyName == "GridPort4")
                {
                    col.DisplayIndex = displayIndex;
                    displayIndex++;
                    col.HeaderText = "Port 4";
                    col.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            foreach (DataGridViewColumn col in ServersDataGridView.Columns)
            {
                if (col.DataPropertyName == "GridPort5")
                {
                    col.DisplayIndex = displayIndex;
                    displayIndex++;
                    col.HeaderText = "Port 5";
                    col.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            foreach (DataGridViewColumn col in ServersDataGridView.Columns)
            {
                if (col.DataPropertyName == "GridPort6")
                {
                    col.DisplayIndex = displayIndex;
                    displayIndex++;
                    col.HeaderText = "Port 6";
                    col.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            foreach (DataGridViewColumn col in ServersDataGridView.Columns)
            {
                if (col.DataPropertyName == "GridPort7")
                {
                    col.DisplayIndex = displayIndex;
                    displayIndex++;
                    col.HeaderText = "Port 7";
                    col.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            foreach (DataGridViewColumn col in ServersDataGridView.Columns)
            {
                if (col.DataPropertyName == "GridPort8")
                {
                    col.DisplayIndex = displayIndex;
                    displayIndex++;
                    col.HeaderText = "Port 8";
                    col.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            foreach (DataGridViewColumn col in ServersDataGridView.Columns)
            {
                // Filler is made visible again after the visibility pass hid it, placed last and
                // set to Fill so it takes the leftover width.
                if (col.Name == "Filler")
                {
                    col.Visible = true;
                    col.DisplayIndex = displayIndex;
                    displayIndex++;
                    col.HeaderText = "";
                    col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
        }


        /// <summary>
        /// Picks the different-network or same-network background from DifferentNetwork; selection
        /// colours are left to ChangeSelectionColor.
        /// </summary>
        private void RefreshDeviceBackgroundColor(DataGridViewRow row)
        {
            if (((DeviceInfo)row.DataBoundItem).DifferentNetwork == true)
            {
                //get different network color
                row.DefaultCellStyle.BackColor = this._differentNetworkNotSelected;

            }
            else
            {
                //get same network color
                row.DefaultCellStyle.BackColor = this._sameNetworkNotSelected;

            }
        }

        /// <summary>
        /// Grey marks the row as silent; ChangeSelectionColor detects exactly this colour.
        /// </summary>
        private void RefreshFailedDeviceBackgroundColor(DataGridViewRow row)
        {
            row.DefaultCellStyle.BackColor = this._nonresponsiveNotSelected;
        }
        #endregion

        
        private void browserToolStripButton1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// F5 does not reload directly; it starts the 500 ms reload timer.
        /// </summary>
        private void webUIForConfigutation_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // F5 reloads the current web page through the refresh timer
            if (e.KeyCode == Keys.F5 && e.Modifiers == Keys.None)
            {
                _RefreshWebPageTimer.Start();
            }
        }

        private void RefreshWebPageTimer_Tick(object sender, EventArgs e)
        {
            // One-shot: stopped before navigating, so one F5 press gives one reload.
            _RefreshWebPageTimer.Stop();

            try
            {
                // Navigating to the current URL fires DocumentCompleted, which refills the page
                // from _deviceConfiguration.
                webUIForConfigutation.Navigate(webUIForConfigutation.Url);
            }
            catch
            {
                // A failed navigation is retried 500 ms later, and again after each further
                // failure.
                _RefreshWebPageTimer.Start();
            }
        }

        private void ParseFirmwareVersion(string text, out int major, out int minor, out int iteration, out string build_label)
        {
            // Defaults returned when the text matches neither pattern: "v3" gives 0, 0, 0 and an
            // empty label.
            major = 0;
            minor = 0;
            iteration = 0;
            build_label = string.Empty;

            // Accepts exactly three dot-separated digit groups such as "10.20.30"; a null text
            // makes Regex.Match throw.
            Match m = Regex.Match(text, @"^([0-9]+)\.([0-9]+)\.([0-9]+)$");
            if (!m.Success)
            {
                // Otherwise accepts a fourth part of printable ASCII, space to tilde:
                // "10.20.30.beta" gives the label "beta", while "10.20" fails both patterns.
                m = Regex.Match(text, @"^([0-9]+)\.([0-9]+)\.([0-9]+)\.([ -~]+)$");
            }

            if (m.Success)
            {
                int number;
                if (m.Groups.Count >= 1)
                {
                    // Parsed with the invariant culture; a digit group too large for int makes
                    // Convert.ToInt32 throw, while zero simply leaves the default 0.
                    number = Convert.ToInt32(m.Groups[1].Value, CultureInfo.InvariantCulture);
                    if (number > 0)
                    {
                        major = number;
                    }
                }
                if (m.Groups.Count >= 2)
                {
                    number = Convert.ToInt32(m.Groups[2].Value, CultureInfo.InvariantCulture);
                    if (number > 0)
                    {
                        minor = number;
                    }
                }
                if (m.Groups.Count >= 3)
                {
                    number = Convert.ToInt32(m.Groups[3].Value, CultureInfo.InvariantCulture);
                    if (number > 0)
                    {
                        iteration = number;
                    }
                }
                if (m.Groups.Count >= 4)
                {
                    // In the four-part form group 4 holds the build label text.
                    build_label = m.Groups[4].Value;
                }
            }
        }
    }
}
