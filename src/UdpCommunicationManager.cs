/*
 * Exchanges datagrams with one device, identified by the IP address string held as its id. The
 * constructors fix the candidate ports. Connect must run before Send, Receive or Exchange: it
 * picks the work port from the service type, builds the remote endpoint and binds the local
 * client. The later calls all use that shared client and port, and Disconnect closes the client.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.IO;

namespace SerialServerManager
{
    public class UdpCommunicationManager:ICommunicationLowestLevel, ICommunicationManager
    {
        #region Fields
        UdpClient _udpClient;
        IPEndPoint _remoteEP;
        private string _id; // this is the device's IP address.
        private int _workPort;
        private int _searchPort;
        private int _configurationPort;
        private int _updateFirmwarePort;
        private string _macAddress;
        #endregion

        #region Events
        public event FirstDataRecieved FirstDataRecieved;
        #endregion

        #region Properties 
        public string MacAddress
        {
            set { this._macAddress = value; }
            get { return this._macAddress; }
        }
        #endregion

        #region Constructors
        public UdpCommunicationManager(string macAddress, string requestIP, int configPortNumber)
        {
            this._macAddress = macAddress;
            this._id = requestIP;
            
            // set up ports: we already have the configuration port          
            _updateFirmwarePort = Common.PORT_NUMBER_UPDATE_UDP_FIRMWARE;
            _searchPort = Common.PORT_NUMBER_SEARCH_UDP;
            // A port of 0 falls back to the default, so (mac, ip, 0) configures the same ports as
            // the two-argument constructor.
            if (configPortNumber == 0) { configPortNumber = Common.PORT_NUMBER_CONFIGURATION_UDP_DEFAULT; }
            this._configurationPort = configPortNumber;
        }
        public UdpCommunicationManager(string macAddress,string requestIP):this(macAddress,requestIP,Common.PORT_NUMBER_CONFIGURATION_UDP_DEFAULT)
        {
        }
        /// <summary>
        /// Chains with an empty MAC address and the default configuration port.
        /// </summary>
        public UdpCommunicationManager(string requestIP):this("",requestIP)
        {
        }
        #endregion

        #region Transport
        public void Connect(ServiceType serviceType)
        {
            // set work port according to the service type.
            switch (serviceType)
            {
                case ServiceType.Search:
                    this._workPort = _searchPort;
                    break;
                case ServiceType.SetConfiguration:
                    this._workPort = _configurationPort;
                    break;
                case ServiceType.GetConfiguration:
                    this._workPort = _configurationPort;
                    break;
                case ServiceType.UpdateFirmware:
                    this._workPort = _updateFirmwarePort;
                    break;
                case ServiceType.UpdatePrivateLabelInformation:
                    this._workPort = _updateFirmwarePort;
                    break;
                case ServiceType.UpdateRecoveryImage:
                    this._workPort = _updateFirmwarePort;
                    break;
            }
           
            // IPAddress.Parse throws if the id is not a valid IP address literal.
            _remoteEP = new IPEndPoint(IPAddress.Parse(_id), _workPort);

            // The local socket binds to the same port number as the remote one, so replies sent to
            // that port land here. Binding throws if another socket already holds the port.
            _udpClient = new UdpClient(_workPort);
        }

        public void Disconnect()
        {
            if (_udpClient != null)
            {
                _udpClient.Close();
            }
        }

        public Stream Exchange(Stream data, int timeout)
        {
            // Blocks after sending until one datagram arrives or the timeout expires.
            Send(data);
            return Receive(timeout);
        }

        public void Send(Stream data)
        {
            if (_udpClient != null)
            {
                // 1. Convert data stream to bytes.
                byte[] dataBytes = new byte[data.Length];
                // Reads from the stream's current position, and only the bytes actually read are
                // sent. A stream already positioned at its end sends an empty datagram.
                int dataTransferred = data.Read(dataBytes, 0, (int)data.Length);

                // 2. Send bytes.
                _udpClient.Send(dataBytes, dataTransferred, _remoteEP);
            }
            else { throw new Exception("Can't Send DGRAM. Connection failed."); }
        }

        public Stream Receive(int timeout)
        {
            if (_udpClient != null)
            {
                // The timeout is in milliseconds, and 0 waits indefinitely. When it expires,
                // Receive throws a SocketException.
                _udpClient.Client.ReceiveTimeout = timeout;
                // Receive overwrites this with the real sender. A datagram from any address is
                // accepted, not only one from _remoteEP.
                IPEndPoint senderEP = new IPEndPoint(IPAddress.Any, _workPort);

                // 1. Read stream.
                byte[] bytes = _udpClient.Receive(ref senderEP);

                // 2. Convert stream to MemoryStream object and return it.
                Stream receivedNetworkStream = new MemoryStream();
                receivedNetworkStream.Write(bytes, 0, bytes.Length);
                // Rewinds the stream so callers read the datagram from its first byte.
                receivedNetworkStream.Position = 0;

                return receivedNetworkStream;
            }
            else { throw new Exception("Can't receive data."); }
        }

        public string Id
        {
            get { return this._id; }
        }
        #endregion
    }
}
