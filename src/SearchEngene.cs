/*
 * Discovers devices by UDP broadcast or over serial ports, either synchronously or on a
 * BackgroundWorker. Search clears the DeviceManager singleton's list, except for ConnectionPoint
 * searches, then raises StartSearch and dispatches on SearchOption. Each routine sends a
 * SearchRequest and parses DeviceInfo replies. It keeps only replies that match the PrivateLabel,
 * with "*" as a wildcard, wraps each in a Device with a serial, UDP or TCP communicator, and adds
 * it to the DeviceManager. All progress goes through ReportProgress. ProgressChanged then routes
 * each state object to the event that matches its type.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.IO;
using System.ComponentModel;
using System.Security;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using SerialServerManager.Messages;

namespace SerialServerManager
{
	/// <summary>
	/// Contains information for search
	/// </summary>
	public class SearchParams
	{
		/// <summary>Search option</summary>
		public SearchOption SearchOption;
		/// <summary>Search address</summary>
		public string SearchAddress;
		/// <summary>Private Label.Contains information about the Private label and the product family</summary>		
		public PrivateLabel PrivateLabel;
		/// <summary>Reserved</summary>		
		public IFramedCommunicationManager ConnectionPoint;

        /// <summary>
        /// Initializes a new instance of the SearchParams class.
        /// </summary>
		public SearchParams()
		{
		}

	}

    /// <summary>
    /// Provides information for the StartSearch, DeviceFound, BeforeSearchOne events. 
    /// </summary>
	public class SearchEventArgs : EventArgs
	{
        /// <summary>Progress percentage</summary>            
		public int ProgressPercentage;
        /// <summary>Contains information for search</summary>                  
		public SearchParams SearchParams;

        /// <summary>
        /// Initializes a new instance of the SearchEventArgs class with the specified SearchParams.
        /// </summary>
        /// <param name="searchParams">Contains information for search</param>
        public SearchEventArgs(SearchParams searchParams)
		{
			// ProgressPercentage is left at 0 here; ProgressChanged overwrites it with the
			// reported percentage just before the event is raised.
			this.SearchParams = searchParams;
		}
	}

    /// <summary>
    /// Provides information for the StartSearch event. 
    /// </summary>
    public class StartSearchEventArgs : SearchEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the StartSearchEventArgs class with the specified SearchParams.
        /// </summary>
        /// <param name="searchParams">Contains information for search.</param>
        public StartSearchEventArgs(SearchParams searchParams)
            : base(searchParams)
        {
        }
    }

    /// <summary>
    /// Provides information for the FoundEvent event. 
    /// </summary>
	public class FoundEventArgs : SearchEventArgs
	{
        /// <summary>IP or serial address of searching.</summary>   
		public string Address;
        /// <summary>Shows if the device was found.</summary>                
		public bool Found;
        /// <summary>Information about the device</summary>                
		public DeviceInfo DeviceInfo;

        /// <summary>
        /// Initializes a new instance of the FoundEventArgs class with the specified SearchParams.
        /// </summary>
        /// <param name="address">IP or serial address of searching.</param>
        /// <param name="found">Shows if the device was found.</param>
        /// <param name="searchParams">Contains information for search</param>
		public FoundEventArgs(string address, bool found, SearchParams searchParams)
			: base(searchParams)
		{
			// DeviceInfo stays null from this constructor; callers set it only for found devices.
			this.Address = address;
			this.Found = found;
		}
	}

    /// <summary>
    /// Provides information for the BeforeSearchOne event. 
    /// </summary>
	public class BeforeSearchOneEventArgs: SearchEventArgs
	{
        /// <summary>IP or serial address of searching.</summary>           
		public string SearchingAddress;

        /// <summary>
        /// Initializes a new instance of the BeforeSearchOneEventArgs class with the specified SearchParams.
        /// </summary>
        /// <param name="searchingAddress">IP or serial address of searching.</param>
        /// <param name="searchParams">Contains information for search</param>
        public BeforeSearchOneEventArgs(string searchingAddress, SearchParams searchParams)
			: base(searchParams)
		{
			this.SearchingAddress = searchingAddress;
		}
	}

    /// <summary>
    /// Provides information for the SearchComplete event. 
    /// </summary>
    public class SearchCompleteEventArgs : SearchEventArgs
    {
        /// <summary>Contains information about all founded devices</summary>  
		public List<DeviceInfo> DevicesInfo;

        /// <summary>
        /// Initializes a new instance of the SearchCompleteEventArgs class with the specified SearchParams.
        /// </summary>
        /// <param name="devicesInfo">Information about all founded devices</param>
        /// <param name="searchParams">Contains information for search</param>
        public SearchCompleteEventArgs(List<DeviceInfo> devicesInfo, SearchParams searchParams)
            : base(searchParams)
        {
            // The list is read from DeviceManager when DoWork ends, so after a ConnectionPoint
            // search it also holds devices kept from earlier searches.
            this.DevicesInfo = devicesInfo;
        }
    }

    /// <summary>
    /// Where to search: every serial port, one serial port, every network, one IP address, or
    /// through the connection point of a known device.
    /// </summary>
    public enum SearchOption
    {
        AllSerial,
        CertainSerial,
        /// <summary>
        /// Sends to the limited broadcast address first, then to the directed broadcast of each
        /// local IPv4 Ethernet or Wi-Fi address.
        /// </summary>
        AllIp,
        CertainIp,
        /// <summary>
        /// The only option that keeps the devices already in the DeviceManager;
        /// SearchParams.ConnectionPoint is used as the communicator.
        /// </summary>
        ConnectionPoint
    }

    public delegate void StartSearchEventHandler(object sender, StartSearchEventArgs e);
    public delegate void BeforeSearchOneEventHandler(object sender, BeforeSearchOneEventArgs e);
    public delegate void FoundEventHandler(object sender, FoundEventArgs e);

	/// <summary>
	/// Represents a search in the ethernet network and among serial interfaces.
	/// </summary>
	public class SearchEngene
	{
		private const string MSG_ERR_SOCKET_EXCEPTION_10048 = "Another program is using the discovery UDP port.";
		/// <summary>
		/// This prefix is matched inside SecurityException messages to pick out missing socket
		/// permission; other SecurityExceptions are swallowed where this is checked.
		/// </summary>
		private const string ERR_EXCEPTION_TAMPLATE_SOCKET_PERMISSION = "Request for the permission of type 'System.Net.SocketPermission";
		private const string MSG_ERR_SECURITY_EXCEPTION = "Application have no rights for UDP discovery. Possible reason is that the application was run on network.";
		private const string ERR_EXCEPTION_TAMPLATE_NETWORK_INFORMATION_PERMISSION = "Request for the permission of type 'System.Net.NetworkInformation.NetworkInformationPermission";

		/// <summary>
		/// One worker per engine, so only one asynchronous search runs at a time; RunWorkerAsync
		/// throws InvalidOperationException while IsBusy.
		/// </summary>
		private BackgroundWorker _backgroundWorker = new BackgroundWorker();

		/// <summary>
		/// Backing delegates for the custom events; the Synchronized accessors keep concurrent
		/// subscriptions from overwriting each other.
		/// </summary>
		StartSearchEventHandler _startSearch;
		BeforeSearchOneEventHandler _beforeSearchOne;
		FoundEventHandler _deviceFound;
		RunWorkerCompletedEventHandler _searchComplete;

		/// <summary>
		/// Subscribers get the worker's arguments; Result holds the SearchCompleteEventArgs, but
		/// reading Result throws when the search was cancelled or DoWork threw.
		/// </summary>
		private void background_WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (_searchComplete != null) _searchComplete(this, e);
		}

		private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			ProgressChanged(e);
		}

		/// <summary>
		/// Runs on the worker thread. The device snapshot is built even when a routine set
		/// e.Cancel, though completion handlers can't read it then.
		/// </summary>
		private void background_DoWork(object sender, DoWorkEventArgs e)
		{
			var worker = sender as BackgroundWorker;
			var searchParams = (SearchParams) e.Argument;

			Search(searchParams, worker, e);

			e.Result = new SearchCompleteEventArgs(DeviceManager.GetDeviceManager().GetDevicesInfo(), searchParams);
		}

		private void Search(SearchParams searchParams, BackgroundWorker worker, DoWorkEventArgs e)
		{
			// Every other option starts from an empty device list, so devices from a previous
			// search disappear.
			if (searchParams.SearchOption != SearchOption.ConnectionPoint)
				DeviceManager.GetDeviceManager().Clear();

			var startSearchEventArgs = new StartSearchEventArgs(searchParams);
            startSearchEventArgs.SearchParams = searchParams;
            
            // Percentage 0 with a StartSearchEventArgs becomes the StartSearch event in
            // ProgressChanged.
            ReportProgress(worker, 0, startSearchEventArgs);

			// The Certain options search one address with the whole 0–100 range; the All options
			// split that range between addresses.
			if (searchParams.SearchOption == SearchOption.AllSerial)
				SerialSearch(searchParams, worker, e);

			else if (searchParams.SearchOption == SearchOption.CertainSerial)
				SerialSearch(searchParams.SearchAddress, searchParams, worker, e, 0, 100);

			else if (searchParams.SearchOption == SearchOption.AllIp)
				NetworkSearch(searchParams, worker, e);

			else if (searchParams.SearchOption == SearchOption.CertainIp)
				NetworkSearch(searchParams.SearchAddress, searchParams, worker, e, 0, 100);

			else if (searchParams.SearchOption == SearchOption.ConnectionPoint)
				SearchByConnectionPoint(searchParams.ConnectionPoint, searchParams.SearchAddress, searchParams, worker, e, 0);
		}


		/// <summary>
		/// Sends one request and waits for one reply through the given communicator. An empty
		/// reply, a TimeoutException, or a reply with another label is reported as not found.
		/// Cancellation is checked only after the request is sent, so a cancelled search still
		/// opens the port and sends. Parse errors from DeviceInfo.FromStream leave this method
		/// after the stream is closed and the communicator disconnected.
		/// </summary>
		private void SearchByConnectionPoint(IFramedCommunicationManager communicator, string searchAddress, SearchParams searchParams, BackgroundWorker worker, DoWorkEventArgs e, int progressPercentStart)
		{
			const int pausePartConst = 2;

			var isConnected = false;
			Stream data;

			var requestMessage = new SearchRequest();
			requestMessage.CompanyName = searchParams.PrivateLabel.CompanyName;
			requestMessage.ProductName = searchParams.PrivateLabel.ProductFamily;

			var requestData = new MemoryStream();

			try
			{
				// BeforeSearchOne is reported at half the start percentage; for example, start 40
				// reports 20, and the result for this address is reported at 40.
				ReportProgress(worker, progressPercentStart / pausePartConst, new BeforeSearchOneEventArgs(searchAddress, searchParams));

				communicator.Connect(ServiceType.Search);

				try
				{
					// serialize the object
					SearchRequest.ToStream(requestData, requestMessage);
					
					communicator.Send(requestData);

					// Stays false until a non-empty reply arrives, which decides whether the
					// not-found report below is needed.
					isConnected = false;
					if (worker != null && worker.CancellationPending)
					{
						e.Cancel = true;
						return;
					}

					// rcv response
					try
					{
						// A timeout surfaces as TimeoutException, caught below, and counts as no
						// reply.
						data = communicator.Receive(Common.TIMEOUT_SERIAL_DISCOVERY_RECEIVE);
						try
						{
							if (data.Length > 0)
							{
								isConnected = true;
								var deviceInfo = new DeviceInfo();
								DeviceInfo.FromStream(deviceInfo, data);
								// The device's Id becomes the communicator's Id, the same key the
								// network search checks against DeviceManager.
								deviceInfo.Id = communicator.Id;
								
								// Each PrivateLabel field matches either exactly, case-sensitive,
								// or anything when it is "*"; for example, company "*" with family
								// "X" accepts any company whose family is "X".
								if (((deviceInfo.CompanyName == searchParams.PrivateLabel.CompanyName) || (searchParams.PrivateLabel.CompanyName == "*")) &&
									((deviceInfo.ProductFamily == searchParams.PrivateLabel.ProductFamily) || (searchParams.PrivateLabel.ProductFamily == "*")))
								{
									Device device;

									// A serial find keeps using this port name; a network find
									// talks to the device's configuration port, over UDP when
									// DifferentNetwork is set and TCP otherwise.
									if (communicator.ConnectionType == ConnectionType.Serial)
										device = new Device(new MessageProtocolHelper(new SerialCommunicationManager(deviceInfo.MacAddress, searchAddress)), deviceInfo);
									else
										if (deviceInfo.DifferentNetwork)
											device = new Device(new MessageProtocolHelper(new UdpCommunicationManager(deviceInfo.MacAddress, deviceInfo.IpAddress, deviceInfo.ConfigurationPort)), deviceInfo);
										else
											device = new Device(new MessageProtocolHelper(new TcpCommunicationManager(deviceInfo.MacAddress, deviceInfo.IpAddress, deviceInfo.ConfigurationPort)), deviceInfo);
									
									var foundEventArgs = new FoundEventArgs(searchAddress, true, searchParams);
									foundEventArgs.DeviceInfo = device.DeviceInfo;

									// On the synchronous path DeviceFound handlers run before the
									// device is added to the DeviceManager.
									ReportProgress(worker, progressPercentStart, foundEventArgs);

									DeviceManager.GetDeviceManager().Add(device);
								}
								else
								{
									// isConnected is already true here, so this is the only
									// not-found report for a reply with another label.
									ReportProgress(worker, progressPercentStart, new FoundEventArgs(searchAddress, false, searchParams));
									
								}
							}
						}
						finally
						{
							// Closes the reply even when parsing throws.
							data.Close();
						}
					}
					catch (TimeoutException)
					{
					}

					if (!isConnected)
					{
						ReportProgress(worker, progressPercentStart, new FoundEventArgs(searchAddress, false, searchParams));
					}
				}
				finally
				{
					// Runs whether the method returns on cancellation, times out or throws.
					communicator.Disconnect();
				}
			}
			catch (SerialCommunicationManagerException ex)
			{
				// Only a pre-search failure is reported as not found; other error codes end this
				// address silently.
				if (ex.ErrorCode == SerialCommunicationManagerException.RETURN_CODE_PRESEARCH_FAILED)
					ReportProgress(worker, progressPercentStart, new FoundEventArgs(searchAddress, false, searchParams));
			}
			catch (SecurityException ex)
			{
				if (ex.Message.Contains(ERR_EXCEPTION_TAMPLATE_SOCKET_PERMISSION))
					throw new Exception(MSG_ERR_SECURITY_EXCEPTION, ex);
			}
		}

		/// <summary>
		/// Dispatches on the runtime type of UserState. Start, Found and BeforeSearchOne arguments
		/// are separate subclasses, so each report raises at most one event. A report with no
		/// subscriber for its type is dropped.
		/// </summary>
		private void ProgressChanged(ProgressChangedEventArgs e)
		{
			if ((e.UserState is StartSearchEventArgs) && _startSearch != null)
			{
				var startSearchEventArgs = (StartSearchEventArgs) e.UserState;
				startSearchEventArgs.ProgressPercentage = e.ProgressPercentage;
				_startSearch(this, startSearchEventArgs);
			}

			if ((e.UserState is FoundEventArgs) && _deviceFound != null)
			{
				var foundEventArgs = (FoundEventArgs)e.UserState;
				foundEventArgs.ProgressPercentage = e.ProgressPercentage;
				_deviceFound(this, foundEventArgs);
			}

			if ((e.UserState is BeforeSearchOneEventArgs) && _beforeSearchOne!=null)
			{
				var beforeSearchOneEventArgs = (BeforeSearchOneEventArgs)e.UserState;
				beforeSearchOneEventArgs.ProgressPercentage = e.ProgressPercentage;
				_beforeSearchOne(this, beforeSearchOneEventArgs);
			}
		}

		/// <summary>
		/// Without a worker, as in synchronous Search, handlers run at once on the calling thread;
		/// with one, they run through the worker's ProgressChanged.
		/// </summary>
		private void ReportProgress(BackgroundWorker worker, int percentProgress, Object userState)
		{
			if (worker != null)
				worker.ReportProgress(percentProgress, userState);
			else
				ProgressChanged(new ProgressChangedEventArgs(percentProgress, userState));
		}

		/// <summary>
		/// Splits 100 percent evenly between the limited broadcast and each directed broadcast. For
		/// example, 3 directed addresses give parts of 25, starting at 0, 25, 50 and 75. After the
		/// first address, cancellation isn't checked here; each later SearchByNetwork still
		/// connects and sends, then stops on its first loop pass.
		/// </summary>
		private void NetworkSearch(SearchParams searchParams, BackgroundWorker worker, DoWorkEventArgs e)
		{
			List<String> broadcastIPs = GetDirectedBroadcastIPs();

			// With no local IPv4 addresses, the limited broadcast gets the whole range of 100.
			int pausePart = 100 / (broadcastIPs.Count + 1);
			int progressPercentStart = 0;

			NetworkSearch(IPAddress.Broadcast.ToString(), searchParams, worker, e, progressPercentStart, pausePart);

			if ((e != null) && e.Cancel)
				return;

			foreach (var broadcastIP in broadcastIPs)
			{
				progressPercentStart = progressPercentStart + pausePart;

				NetworkSearch(broadcastIP, searchParams, worker, e, progressPercentStart, pausePart);
			}
		}



        /// <summary>
        /// Keeps receiving until Common.TIMEOUT_SEARCH_RECIEVE has elapsed, with each Receive
        /// bounded by Common.TIMEOUT_DISCOVERY_RECEIVE, so replies from many devices are gathered.
        /// Unparseable replies and replies with another label are skipped. A receive timeout or
        /// would-block only ends the current slice.
        /// </summary>
        private void SearchByNetwork(IFramedCommunicationManager communicator, string searchAddress, SearchParams searchParams, BackgroundWorker worker, DoWorkEventArgs e, int progressPercentStart, int progressPercentPart)
        {
            int progressPercentTemp = 0;

            // Until a new device is found for this address, BeforeSearchOne is reported on every
            // loop pass; after that it stops.
            String searchingAddress = "";

            Stream data;

            var requestMessage = new SearchRequest();
            requestMessage.CompanyName = searchParams.PrivateLabel.CompanyName;
            requestMessage.ProductName = searchParams.PrivateLabel.ProductFamily;

            var requestData = new MemoryStream();

            try
            {
                communicator.Connect(ServiceType.Search);

                try
                {
                    // serialize the object
                    SearchRequest.ToStream(requestData, requestMessage);

                    // send our request to PROBE (UDP) -------------
                    communicator.Send(requestData);

                    DateTime timeToStop = DateTime.Now.AddMilliseconds(Common.TIMEOUT_SEARCH_RECIEVE);
                    Trace.WriteLine("Search TimeToStop = " + timeToStop.ToString());
                    while (timeToStop.CompareTo(DateTime.Now) > 0)
                    {
						Trace.WriteLine("Search Recieve while Time = " + DateTime.Now.ToString());

                        if (worker != null)
                            if (worker.CancellationPending)
                            {
                                e.Cancel = true;
                                break;
                            }

                        // Progress grows linearly across this address's share as the deadline
                        // nears. For example, with start 25, part 25 and half the time left, this
                        // gives 25 + (25 - 12) = 38.
                        progressPercentTemp = progressPercentStart + (progressPercentPart - (int)((timeToStop.Ticks - DateTime.Now.Ticks) * progressPercentPart / (Common.TIMEOUT_SEARCH_RECIEVE * TimeSpan.TicksPerMillisecond)));

                        if (progressPercentTemp < 0)
                            progressPercentTemp = progressPercentStart + progressPercentPart;
                    
                        if (searchAddress != searchingAddress)
                        {
                            ReportProgress(worker, progressPercentTemp, new BeforeSearchOneEventArgs(searchAddress, searchParams));
                        }



                        try
                        {
                            // Receive timeouts arrive as SocketException and are filtered in the
                            // catch below.
                            data = communicator.Receive(Common.TIMEOUT_DISCOVERY_RECEIVE);
                            try
                            {
                                if (data.Length > 0)
                                {
                                    var deviceInfo = new DeviceInfo();
                                    try
                                    {
                                        DeviceInfo.FromStream(deviceInfo, data);
                                    }
                                    catch
                                    {
                                        // The continue still runs the finally below, so the
                                        // unparseable reply is closed.
                                        continue;
                                    }

                                    deviceInfo.Id = communicator.Id;

                                    if (((deviceInfo.CompanyName != searchParams.PrivateLabel.CompanyName) && (searchParams.PrivateLabel.CompanyName != "*")) ||
                                        ((deviceInfo.ProductFamily != searchParams.PrivateLabel.ProductFamily) && (searchParams.PrivateLabel.ProductFamily != "*")))
                                    {
                                        continue;
                                    }
                                    Device device;
                                    if (deviceInfo.DifferentNetwork)
                                        device = new Device(new MessageProtocolHelper(new UdpCommunicationManager(deviceInfo.MacAddress, deviceInfo.IpAddress, deviceInfo.ConfigurationPort)), deviceInfo);
                                    else
                                        device = new Device(new MessageProtocolHelper(new TcpCommunicationManager(deviceInfo.MacAddress, deviceInfo.IpAddress, deviceInfo.ConfigurationPort)), deviceInfo);

                                    DeviceManager devMng = DeviceManager.GetDeviceManager();
                                    // DeviceFound is raised only for an Id not yet in
                                    // DeviceManager, so a device answering several broadcasts is
                                    // reported once.
                                    if (!devMng.Contains(device.Id))
                                    {
                                        searchingAddress = searchAddress;
                                        var foundEventArgs = new FoundEventArgs(searchAddress, true, searchParams);
                                        foundEventArgs.DeviceInfo = device.DeviceInfo;                                                                      			
                                        ReportProgress(worker, progressPercentTemp, foundEventArgs);
                                    }

                                    // Add is called for every matching reply, including Ids
                                    // already present; how duplicates are stored rests with
                                    // DeviceManager.
                                    DeviceManager.GetDeviceManager().Add(device);
                                }
                            }
                            finally
                            {
                                data.Close();
                            }
                        }
                        catch (SocketException ex)
                        {
							Trace.WriteLine(ex.Message + "SocketException.ErrorCode = " + ex.ErrorCode.ToString());
                            // A timeout or a would-block only means no reply in this slice, so
                            // listening continues. Any other socket error aborts.
                            if ((ex.ErrorCode != (int)SocketError.TimedOut) && (ex.ErrorCode != (int)SocketError.WouldBlock))
                                throw;
                        }
                    }
                }
                finally
                {
                    // Runs after the deadline, a cancellation, or a rethrown socket error.
                    communicator.Disconnect();
                }
            }
            catch (SocketException ex)
            {
				Trace.WriteLine(ex.Message);
                // The local discovery port is already in use. Other socket errors end this
                // address's search silently.
                if (ex.ErrorCode == (int)SocketError.AddressAlreadyInUse)
                    throw new Exception(string.Format(MSG_ERR_SOCKET_EXCEPTION_10048), ex);
            }
            catch (SecurityException ex)
            {
				Trace.WriteLine(ex.Message);
                if (ex.Message.Contains(ERR_EXCEPTION_TAMPLATE_SOCKET_PERMISSION))
                    throw new Exception(MSG_ERR_SECURITY_EXCEPTION, ex);
            }
        }

		/// <summary>
		/// Used for the limited broadcast, for each directed broadcast, and for a CertainIp
		/// address; each call gets its own UDP communicator for that address.
		/// </summary>
		private void NetworkSearch(string ipAddress, SearchParams searchParams, BackgroundWorker worker, DoWorkEventArgs e, int progressPercentStart, int progressPercentPart)
		{
			var helper = new MessageProtocolHelper(new UdpCommunicationManager(ipAddress));

			SearchByNetwork(helper, ipAddress, searchParams, worker, e, progressPercentStart, progressPercentPart);
		}

		/// <summary>
		/// Each port gets an equal share, starting after the first share; for example, 4 ports give
		/// 100/5 = 20, so the starts are 20, 40, 60 and 80. An exception from any port is reported
		/// as not found, and the loop goes on. Cancellation is not checked here, so each remaining
		/// port is still opened and sent a request. A null port list searches nothing.
		/// </summary>
		private void SerialSearch(SearchParams searchParams, BackgroundWorker worker, DoWorkEventArgs e)
		{
			List<String> serialPorts = ComputerInfo.GetPresentedComPorts() ?? new List<String>();

			int progressPercent = 100 / (serialPorts.Count + 1);

			int progressPercentTemp = 0;

			foreach (var serialPort in serialPorts)
			{
				progressPercentTemp = progressPercentTemp + progressPercent;
				try
				{
					SerialSearch(serialPort, searchParams, worker, e, progressPercentTemp, progressPercent);
				}
				catch (Exception)
				{
					ReportProgress(worker, progressPercentTemp, new FoundEventArgs(serialPort, false, searchParams));
				}
			}
		}


		private void SerialSearch(string serialPort, SearchParams searchParams, BackgroundWorker worker, DoWorkEventArgs e, int progressPercentStart, int progressPercentPart)
		{
			// Opens a serial communicator on the named port and runs the single request-and-reply
			// search through it.
			var communicator = new MessageProtocolHelper(new SerialCommunicationManager(serialPort));
			SearchByConnectionPoint(communicator, serialPort, searchParams, worker, e, progressPercentStart);
		}

        /// <summary>
        /// Builds one directed broadcast address per IPv4 unicast address on Ethernet and Wi-Fi
        /// adapters; other adapter types are skipped. Two addresses in one subnet yield the same
        /// broadcast twice, and it is then searched twice.
        /// </summary>
        private List<String> GetDirectedBroadcastIPs()
        {
            var ret = new List<string>();
            try
            {
				NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
				byte[] addressBytes;
				byte[] ipAddressBytes;
				IPInterfaceProperties iPProperties;
				UnicastIPAddressInformationCollection unicastIPAddressCollection;
				foreach (NetworkInterface nic in allNetworkInterfaces)
				{
					if (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet || nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
					{
						iPProperties = nic.GetIPProperties();

						unicastIPAddressCollection = iPProperties.UnicastAddresses;
						foreach (UnicastIPAddressInformation unicastIPAddress in unicastIPAddressCollection)
						{
							// Only IPv4 addresses have a directed broadcast; an IPv6 address reads its
							// IPv4 mask as 0.0.0.0.
							if ((unicastIPAddress != null) && (unicastIPAddress.IPv4Mask != null)
								&& (unicastIPAddress.Address.AddressFamily == AddressFamily.InterNetwork))
							{
								addressBytes = unicastIPAddress.IPv4Mask.GetAddressBytes();
								ipAddressBytes = unicastIPAddress.Address.GetAddressBytes();
								for (int i = 0; i < addressBytes.Length; i++)
								{
									addressBytes[i] = (byte)(ipAddressBytes[i] | ~addressBytes[i]);
								}

								ret.Add(new IPAddress(addressBytes).ToString());
							}
						}
					}
				}
            }
            catch (SecurityException ex)
            {
                // Any other SecurityException is swallowed, and the addresses collected before it
                // are returned.
                if (ex.Message.Contains(ERR_EXCEPTION_TAMPLATE_NETWORK_INFORMATION_PERMISSION))
                    throw new Exception(MSG_ERR_SECURITY_EXCEPTION, ex);
            }
            return ret;
        }


		/// <summary>
		/// True only while an asynchronous search runs; synchronous Search doesn't use the worker.
		/// </summary>
		public bool IsBusy
		{
			get
			{
				return _backgroundWorker.IsBusy;
			}
		}


		/// <summary>
		/// Occurs when the  search process  starts.
		/// </summary>
		public event StartSearchEventHandler StartSearch
		{
			// Synchronized locks the engine instance for each add and remove.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_startSearch += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_startSearch -= value;
			}
		}

		/// <summary>
		/// Occurs before the next Address searching is going to be started.
		/// </summary>
		public event BeforeSearchOneEventHandler BeforeSearchOne
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_beforeSearchOne += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_beforeSearchOne -= value;
			}
		}

		/// <summary>
		/// Occurs when a device is found.
		/// </summary>
		public event FoundEventHandler DeviceFound
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_deviceFound += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_deviceFound -= value;
			}
		}

		/// <summary>
		/// Occurs when the  search process  completes.
		/// </summary>
		public event RunWorkerCompletedEventHandler SearchComplete
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_searchComplete += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_searchComplete -= value;
			}
		}

        /// <summary>
        /// Initializes a new instance of the SearchEngene class.
        /// </summary>
        public SearchEngene()
		{
			// ask the thread to report on its progress
			// also, allow the thread to be cancellable
			_backgroundWorker.WorkerReportsProgress = true;
			// Without this, CancelSearchAsync would throw InvalidOperationException.
			_backgroundWorker.WorkerSupportsCancellation = true;
			_backgroundWorker.DoWork += new DoWorkEventHandler(this.background_DoWork);
			_backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.background_WorkerCompleted);
			_backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.OnProgressChanged);
		}

        /// <summary>
        /// Allows to cancel search.
        /// </summary>
        public void CancelSearchAsync()
		{
			// Only sets CancellationPending, which the search routines poll before receiving. It
			// has no effect on a synchronous Search.
			_backgroundWorker.CancelAsync();
		}

        /// <summary>
        /// Allows to search devices using search parameters asynchronously.
        /// </summary>
        /// <param name="searchParams">Search parameters</param>
        public void SearchAcync(SearchParams searchParams)
		{
			// Throws InvalidOperationException if a search is already running.
			_backgroundWorker.RunWorkerAsync(searchParams);
		}	
		
        /// <summary>
        /// Allows to search devices using search parameters synchronously.
        /// </summary>
        /// <param name="searchParams">Search parameters</param>
		public void Search(SearchParams searchParams)
		{
			// Runs on the caller's thread with no worker and no DoWorkEventArgs, so cancellation
			// checks are skipped and SearchComplete is never raised; the results are read from
			// DeviceManager.
			Search(searchParams, null, null);
		}


	}
}
