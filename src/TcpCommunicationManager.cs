using System;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Runtime.CompilerServices;

using SerialServerManager.Messages;

namespace SerialServerManager
{
	/// <summary>
	/// Represents an abstraction layer long terms protocol of communication and the lowest level interface for transport layers
	/// </summary>
	public class TcpCommunicationManager: ICommunicationLowestLevel, ICommunicationManager
	{
		/// <summary>
		/// The TCP client is created anew on each Connect, so one instance can be reconnected after
		/// Disconnect for a different service type.
		/// </summary>
		private TcpClient _tcpClient;
		private IPEndPoint _remoteEP;
		/// <summary>IP Address. Returns a string that contains the device's IP address</summary>
		private string _id;
		/// <summary>
		/// Port picked by Connect from the service type. It stays 0 until Connect runs.
		/// </summary>
		private int _workPort;
		private int _configurationPort;
		private int _updateFirmwarePort;
		/// <summary>Occurs when the first received data from a device has a value</summary> 
		private FirstDataRecieved _firstDataRecieved;

		
		/// <summary>
		/// Empty rather than null, so reading MacAddress before anything sets it gives an empty
		/// string.
		/// </summary>
		private string _macAddress = "";

		/// <summary>
		/// Initializes a new instance of the TcpComunicationManager class with the specified MAC Address, IP Address and Network Configuration Port via TCP/IP.
		/// </summary>
		/// <param name="macAddress">The MAC Address</param>
		/// <param name="ipAddress">The IP Address</param>
		/// <param name="configPortNumber">Network Configuration Port</param>

		public TcpCommunicationManager(string macAddress, string ipAddress, int configPortNumber)
		{
			_macAddress = macAddress;
			_id = ipAddress;

			_updateFirmwarePort = Common.PORT_NUMBER_UPDATE_TCP_FIRMWARE;

			// A port of 0 means "not given" and falls back to the default configuration port.
			if (configPortNumber == 0)
				configPortNumber = Common.PORT_NUMBER_CONFIGURATION_TCP_DEFAULT;
			_configurationPort = configPortNumber;
		}


		/// <summary>
		/// Initializes a new instance of the TcpComunicationManager class with the specified IP Address and Network Configuration Port via TCP/IP.
		/// </summary>
		/// <param name="ipAddress">The IP Address</param>
		/// <param name="configPortNumber">Network Configuration Port</param>
		public TcpCommunicationManager(string ipAddress, int configPortNumber)
        {
			_macAddress = "";
			_id = ipAddress;

			_updateFirmwarePort = Common.PORT_NUMBER_UPDATE_TCP_FIRMWARE;

			// Same rule as the other constructor: 0 selects the default configuration port.
			if (configPortNumber == 0)
				configPortNumber = Common.PORT_NUMBER_CONFIGURATION_TCP_DEFAULT;
			_configurationPort = configPortNumber;
        }

		/// <summary>
		/// Initializes a new instance of the TcpComunicationManager class with the specified IP Address via TCP/IP.
		/// </summary>
		/// <param name="ipAddress">The IP Address</param>
		public TcpCommunicationManager(string ipAddress)
			: this(ipAddress, Common.PORT_NUMBER_CONFIGURATION_TCP_DEFAULT)
		{
		}

		/// <summary>
		/// Occurs when the first received data from a device has a value
		/// </summary>
		public event FirstDataRecieved FirstDataRecieved
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_firstDataRecieved += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_firstDataRecieved -= value;
			}
		}


		/// <summary>
		/// Gets or sets a MAC address of the device
		/// </summary>
		public string MacAddress
		{
			get
			{
				return _macAddress;
			}
			set
			{
				_macAddress = value;
			}
		}
		
		/// <summary>
		/// Enables to connect to the device for a selected service type.
		/// </summary>
		/// <param name="serviceType">The service type</param>
		public void Connect(ServiceType serviceType)
		{
			// A service type outside these cases leaves _workPort unchanged, so the previous port
			// (or 0 on first use) is used.
			switch (serviceType)
			{
				case ServiceType.Search:
				    _workPort = Common.PORT_NUMBER_SEARCH_TCP;
				    break;
				case ServiceType.SetConfiguration:
				    _workPort = _configurationPort;
				    break;
				case ServiceType.GetConfiguration:
				    _workPort = _configurationPort;
				    break;
				case ServiceType.UpdateFirmware:
				    _workPort = _updateFirmwarePort;
				    break;
                case ServiceType.UpdatePrivateLabelInformation:
                    _workPort = _updateFirmwarePort;
                    break;
                case ServiceType.UpdateRecoveryImage:
                    _workPort = _updateFirmwarePort;
                    break;
			}

			// IPAddress.Parse throws FormatException if _id is not a literal IP address. Host
			// names are not resolved here.
			_remoteEP = new IPEndPoint(IPAddress.Parse(_id), _workPort);
			// A client left from an earlier or failed Connect is closed before it is replaced.
			if (_tcpClient != null)
				_tcpClient.Close();
		    _tcpClient = new TcpClient();
			_tcpClient.Connect(_remoteEP);
		}

		/// <summary>
		/// Enables to disconnect from the device.
		/// </summary>
		public void Disconnect()
		{
			// Close also releases a client whose connection has dropped; calling Disconnect twice
			// or before Connect does nothing more.
			if (_tcpClient != null)
			{
				_tcpClient.Close();
			}
		}

		/// <summary>
		/// Enables to exchange data with the device.
		/// </summary>
		/// <param name="data">The data to send</param>
		/// <param name="timeout">The time waiting for receiving data</param>
		/// <returns>The received data</returns>
		public Stream Exchange(Stream data, int timeout)
		{
			// Send and Receive run strictly in order. The timeout covers only the wait for the
			// reply, not the write.
			this.Send(data);
			return this.Receive(timeout);
		}

		/// <summary>
		/// Enables to send the data to the device.
		/// </summary>
		/// <param name="data">The data to send</param>
		public void Send(Stream data)
		{
			// Rewinds the request so a stream the caller just wrote is sent in full, as the serial
			// Send does.
			data.Position = 0;
			if (_tcpClient != null)
			{
				if (_tcpClient.Connected)
				{
					NetworkStream stream = _tcpClient.GetStream();

					if (stream != null)
					{
						// The whole stream is copied from its start.
						byte[] cmdChars = new byte[data.Length];
						int cnt = data.Read(cmdChars, 0, (int) data.Length);

						// write the data
						stream.Write(cmdChars, 0, cnt);
					}
					else
						throw new Exception("Send failed. Can't create Stream.");
				}
				else
					throw new Exception("Send failed. Can't connect.");
			}
			else
				throw new Exception("Send failed. Can't find TCP client.");
		}


		/// <summary>
		/// Enables to receive the data from the device.
		/// </summary>
		/// <param name="timeout">The time waiting for receiving data</param>
		/// <returns>The received data</returns>
		public Stream Receive(int timeout)
		{
			bool firstConditionCreated = false;
			// int.MaxValue means "size not yet known", so the loop runs until the deadline unless
			// the FirstDataRecieved handler supplies a size.
			int responseSize = int.MaxValue; 
			// A ushort counter wraps after 65535 bytes. Replies are expected to stay well below
			// that.
			ushort totalByteCount = 0;
			var allData = new MemoryStream();
			FirstDataRecievedEventArgs firstDataRecievedEventArgs;

			if ((_tcpClient != null) && _tcpClient.Connected)
			{
				// Only bounds a blocking Read. The loop below enforces its own deadline because
				// Read is called only when DataAvailable is true.
				_tcpClient.ReceiveTimeout = timeout;

				// get the network stream for the client
				NetworkStream stream = _tcpClient.GetStream();

				if (stream != null)
				{
					var rcvBytes = new byte[Messages.Common.MESSAGE_MAX_LENGTH];

					// the total byte count we rcv
					DateTime timeToStop = DateTime.Now.AddMilliseconds(timeout);

					// The loop stops at the deadline, or once at least responseSize bytes have
					// arrived. A size of 0 from the handler keeps it waiting until the deadline.
					while (timeToStop.CompareTo(DateTime.Now) > 0 && (responseSize == 0 || totalByteCount < responseSize))
					{
						// ensure some data is on the stream
						if (stream.DataAvailable)
						{
							// read the data - blocks with internal timeout
							var bytesRead = stream.Read(rcvBytes, 0, Messages.Common.MESSAGE_MAX_LENGTH);

							// inc the running byte  count
							totalByteCount += (ushort) bytesRead;

							allData.Seek(0, SeekOrigin.End);
							allData.Write(rcvBytes, 0, bytesRead);

							// Rewound so the handler parses from the first byte. The next Write
							// seeks back to the end.
							allData.Position = 0;

							// The handler is asked after every chunk until it reports
							// FirstDataProcessed. From then on the expected size stays fixed.
							if (_firstDataRecieved != null && !firstConditionCreated)
							{
								firstDataRecievedEventArgs = new FirstDataRecievedEventArgs(allData);
								_firstDataRecieved(this, firstDataRecievedEventArgs);
								if (firstDataRecievedEventArgs.FirstDataProcessed)
								{
									responseSize = firstDataRecievedEventArgs.BytesCountToRecieve;
									firstConditionCreated = true;
								}
							}
						}
					}

					allData.Position = 0;
					return allData;
				}
			}

			// Also reached when the client is null or not connected.
			throw new Exception("Recieve failed. Can't connect.");
		}

		/// <summary>
		/// Returns a string that contains the device's Id
		/// </summary>
		public string Id
		{
			get
			{
				return _id;
			}
		}
	} // TcpComunicationManager class declaration ends here



	public class SerialCommunicationManagerException : Exception
	{
		public const int RETURN_CODE_PRESEARCH_FAILED = 0;
		/// <summary>
		/// Indexed by error code, so each code constant must match its position here. For example,
		/// RETURN_CODE_PRESEARCH_FAILED is 0 and maps to the first entry.
		/// </summary>
		public static readonly string[] ERROR_MESSAGES = {
			"Pre-search failed."
		};

		int _errorCode;
		/// <summary>
		/// A code outside the array bounds throws IndexOutOfRangeException while the exception is
		/// being built.
		/// </summary>
		public SerialCommunicationManagerException(int errorCode)
			: base(ERROR_MESSAGES[errorCode])
		{
			_errorCode = errorCode;
		}

		public int ErrorCode
		{
			get
			{
				return _errorCode;
			}
		}


	}

	/// <summary>
	/// Represents an implementation of ICommunicationManager interface for Serial interactions
	/// </summary>
	public class SerialCommunicationManager : ICommunicationLowestLevel, ICommunicationManager
	{
		//Default serial options for serial ports on the xport
		//Value of 115200 needs to be there or the discovery search will fail
		private static readonly int SERIAL_BAUD_RATE = 115200;
		private static readonly int SERIAL_DATABITS = 8;
		private static readonly System.IO.Ports.Parity SERIAL_PARITY = System.IO.Ports.Parity.None;
		private static readonly System.IO.Ports.StopBits SERIAL_STOPBITS = System.IO.Ports.StopBits.One;
		private static readonly System.IO.Ports.Handshake SERIAL_FLOWCONTROL = System.IO.Ports.Handshake.None;
		
		private System.IO.Ports.SerialPort _serialClient;
		/// <summary>Port Name. Returns a string that contains the device's Port Name</summary>
		private string _id;
		/// <summary>Occurs when the first received data from a device has a value</summary> 
		private FirstDataRecieved _firstDataRecieved;

		public event FirstDataRecieved FirstDataRecieved
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_firstDataRecieved += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_firstDataRecieved -= value;
			}
		}

		/// <summary>
		/// Holds only the MAC passed to the constructor or set here. The serial link never uses it
		/// itself.
		/// </summary>
		public string MacAddress
		{
			get
			{
				return _macAddress;
			}
			set
			{
				_macAddress = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the SerialComunicationManager class with the specified MAC Address and name of serial port.
		/// </summary>
		/// <param name="macAddress">The MAC Address </param>
		/// <param name="portName">The port name</param>
		/// 
		public SerialCommunicationManager(String macAddress, String portName) : 
            this(portName)
		{
			_macAddress = macAddress;
		}

		/// <summary>
		/// Empty by default because the port-name-only constructor never sets a MAC.
		/// </summary>
		private string _macAddress = "";


		/// <summary>
		/// Initializes a new instance of the SerialComunicationManager class with the specified name of serial port.
		/// </summary>
		/// <param name="portName">The port name</param>
		public SerialCommunicationManager(string portName)
		{
			// create the serial comm object - baud and comm settings are important!
			_serialClient = new System.IO.Ports.SerialPort(portName);
			_serialClient.BaudRate = (SERIAL_BAUD_RATE);
			_serialClient.DataBits = (SERIAL_DATABITS);
			_serialClient.Parity = (SERIAL_PARITY);
			_serialClient.StopBits = (SERIAL_STOPBITS);
			_serialClient.Handshake = (SERIAL_FLOWCONTROL);

			// set the Id for the comm port
			_id = portName;
		}

		
		/// <summary>
		/// Enables to connect to the device for a selected service type.
		/// </summary>
		/// <param name="serviceType">The service type</param>
		public void Connect(ServiceType serviceType)
		{
			Connect();
		}

		/// <summary>
		/// Enables to connect to the device.
		/// </summary>
		public void Connect()
		{
			if (_serialClient != null)
			{
                // SerialPort.Open throws if the port is missing or already in use. Search callers
                // rely on that exception to mark a port as not found.
                _serialClient.Open();
			}
			else
			{
				throw new Exception("Can't open the Serial Port.");
			}

			// RTS is raised only after the port is open.
			_serialClient.RtsEnable = true;
		}

		/// <summary>
		/// Enables to disconnect from the device.
		/// </summary>
		public void Disconnect()
		{
			if ((_serialClient != null) && _serialClient.IsOpen)
			{
				_serialClient.Close();
			}
		}

		/// <summary>
		/// Enables to exchange data with the device.
		/// </summary>
		/// <param name="data">The data to send</param>
		/// <param name="timeout">The time waiting for receiving data</param>
		/// <returns>The received data</returns>
		public Stream Exchange(Stream data, int timeout)
		{
			this.Send(data);
			return this.Receive(timeout);
		}

		/// <summary>
		/// Enables to send the data to the device.
		/// </summary>
		/// <param name="data">The data to send</param>
		public void Send(Stream data)
		{
			// Rewinds the request so a stream the caller just wrote is sent in full.
			data.Position = 0;
			if (_serialClient != null)
			{
				if (_serialClient.IsOpen)
				{
					Stream baseStream = _serialClient.BaseStream;

					if (baseStream != null)
					{
						// write the data
						byte[] cmdChars = new byte[data.Length];
						int cnt = data.Read(cmdChars, 0, (int) data.Length);
						baseStream.Write(cmdChars, 0, cnt);

						// flush for good measure
						baseStream.Flush();
					}
				}
				else
				{
					throw new Exception("Can't Send. Port not opened");
				}
			}
			else
			{
				throw new Exception("Can't Send. Null serial port");
			}
		}

		/// <summary>
		/// Enables to receive the data from the device.
		/// </summary>
		/// <param name="timeout">The time waiting for receiving data</param>
		/// <returns>The received data</returns>
		public Stream Receive(int timeout)
		{
			bool firstConditionCreated = false;
			int responseSize = int.MaxValue; 
			
			ushort totalByteCount = 0;
			var allData = new MemoryStream();
			FirstDataRecievedEventArgs firstDataRecievedEventArgs;

		    // The caller's timeout is always replaced by 15000 ms, so the deadline and ReadTimeout
		    // are both 15 s here.
		    timeout = 15000;

			if ((_serialClient != null) && _serialClient.IsOpen)
			{
				_serialClient.ReadTimeout = timeout;

				var rcvBytes = new byte[Messages.Common.MESSAGE_MAX_LENGTH];

				// the total byte count we rcv
				DateTime timeToStop = DateTime.Now.AddMilliseconds(timeout);

				// Unlike the TCP loop this stops once at least responseSize bytes have arrived.
				// Each Read blocks up to ReadTimeout and throws TimeoutException when nothing
				// comes.
				while (timeToStop.CompareTo(DateTime.Now) > 0 && (responseSize == 0 || totalByteCount < responseSize))
				{
					var bytesRead = _serialClient.Read(rcvBytes, 0, Messages.Common.MESSAGE_MAX_LENGTH);

					// inc the running byte  count
					totalByteCount += (ushort) bytesRead;

					// add the data to the stream
					allData.Seek(0, SeekOrigin.End);
					allData.Write(rcvBytes, 0, bytesRead);

					if (_firstDataRecieved != null && !firstConditionCreated)
					{
					    // Rewound only before calling the handler. Every Write seeks to the end
					    // first, so appended chunks land in order.
					    allData.Position = 0;
						firstDataRecievedEventArgs = new FirstDataRecievedEventArgs(allData);
						_firstDataRecieved(this, firstDataRecievedEventArgs);
						if (firstDataRecievedEventArgs.FirstDataProcessed)
						{
							responseSize = firstDataRecievedEventArgs.BytesCountToRecieve;
							firstConditionCreated = true;
						}
					}
				}

				allData.Position = 0;

				return allData;
			}		  

			throw new Exception("Can't receive data.");
		}

		/// <summary>
		/// Returns a string that contains the device's PortName
		/// </summary>
		public string Id
		{
			get
			{
                return _id;
			}
		}
	} // SerialCommunicationManager class declaration ends here
} // SerialServerManager namespace declaration ends here
