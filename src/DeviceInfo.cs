using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

using SerialServerManager.Messages;

namespace SerialServerManager
{
    /// <summary>
    /// One serial port of a device as its search reply describes it.
    /// </summary>
    public class DevicePortInfo
    {
        public const string PARAM_KEY_PROTOCOL = "Protocol";
        public const string PARAM_KEY_TCP_MODE = "TcpMode";
        public const string PARAM_KEY_PORT = "Port";
        public const string PARAM_KEY_MEI = "MEI";

        private int _portNumber;
        private Protocol _protocolMode;
        private TcpConnectionMode _tcpMode;
        private int _protocolPort;
        private bool _portMEICapability;

        public int PortNumber
        {
            get { return _portNumber; }
        }

        public Protocol ProtocolMode
        {
            get { return _protocolMode; }
        }

        public TcpConnectionMode TCP_Mode
        {
            get { return _tcpMode; }
        }

        public int ProtocolPort
        {
            get { return _protocolPort; }
        }

        /// <summary>
        /// Whether the port's electrical interface can be switched (RS232/422/485).
        /// </summary>
        public bool PortMEICapability
        {
            get { return _portMEICapability; }
        }

        /// <summary>
        /// The text the device list shows for this port, as "TCP Server 4001" or "UDP 4002".
        /// </summary>
        public override string ToString()
        {
            if (_protocolMode == Protocol.TCP || _protocolMode == Protocol.PAIRED)
                return string.Format("{0} {1} {2}", Messages.Common.GetEnumsDescription(_protocolMode), _tcpMode, _protocolPort);
            return string.Format("{0} {1}", Messages.Common.GetEnumsDescription(_protocolMode), _protocolPort);
        }

        /// <summary>
        /// Reads section [Port{portNumber}]; a missing or malformed key raises
        /// DeviceInfoException RETURN_CODE_INCORRECT_PORT_SECTION.
        /// </summary>
        internal static DevicePortInfo FromParser(int portNumber, INIParser parser)
        {
            DevicePortInfo portInfo = new DevicePortInfo();
            string section = "Port" + portNumber;
            try
            {
                portInfo._portNumber = portNumber;
                portInfo._protocolMode = (Protocol)Messages.Common.GetEnumByDescription(typeof(Protocol), parser.GetStringValue(section, PARAM_KEY_PROTOCOL));
                portInfo._tcpMode = (TcpConnectionMode)Messages.Common.GetEnumByDescription(typeof(TcpConnectionMode), parser.GetStringValue(section, PARAM_KEY_TCP_MODE));
                portInfo._protocolPort = parser.GetIntValue(section, PARAM_KEY_PORT);
                portInfo._portMEICapability = parser.GetIntValue(section, PARAM_KEY_MEI) != 0;
            }
            catch (Exception ex)
            {
                throw new DeviceInfoException(DeviceInfoException.RETURN_CODE_INCORRECT_PORT_SECTION,
                    string.Format(DeviceInfoException.ERROR_MESSAGES_ARRAY[DeviceInfoException.RETURN_CODE_INCORRECT_PORT_SECTION], portNumber, ex.Message), ex);
            }
            return portInfo;
        }
    }

    /// <summary>
    /// What a device tells of itself in its search reply: INI text with [Device_Info] (identity,
    /// keys of SearchResponse), [General] (ports count) and one [PortN] section per port. The
    /// device list binds to these properties; GridPort1 to GridPort8 are its port columns.
    /// </summary>
    public class DeviceInfo
    {
        public const string SECTION_DEVICE_INFO = "Device_Info";
        public const string SECTION_GENERAL = "General";
        public const string PARAM_KEY_HARDWARE_VERSION = "Hardware";
        public const string PARAM_KEY_LINK_STATUS = "LinkStatus";
        public const string PARAM_KEY_PORTS_NUMBER = "PortsNumber";
        public const int MAX_PORTS_NUMBER = 8;

        private string _id;
        private string _companyName;
        private string _productFamily;
        private string _productModelNumber;
        private string _deviceFirmwareVersion;
        private string _deviceHardwareVersion;
        private string _ipAddress;
        private string _subnetMask;
        private int _configurationPort;
        private string _deviceName;
        private string _macAddress;
        private string _linkStatus;
        private bool _differentNetwork;
        private List<DevicePortInfo> _devicePortInfos = new List<DevicePortInfo>();

        /// <summary>
        /// The address of the connection the device answered on: its IP address, or a serial
        /// port name.
        /// </summary>
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string MacAddress { get { return _macAddress; } }
        public string DeviceName { get { return _deviceName; } }
        public string IpAddress { get { return _ipAddress; } }
        public string SubnetMask { get { return _subnetMask; } }
        public int ConfigurationPort { get { return _configurationPort; } }
        public string CompanyName { get { return _companyName; } }
        public string ProductFamily { get { return _productFamily; } }
        public string ProductModelNumber { get { return _productModelNumber; } }
        public string DeviceFirmwareVersion { get { return _deviceFirmwareVersion; } }
        public string DeviceHardwareVersion { get { return _deviceHardwareVersion; } }
        public string LinkStatus { get { return _linkStatus; } }
        public int PortsNumber { get { return _devicePortInfos.Count; } }
        public List<DevicePortInfo> DevicePortInfos { get { return _devicePortInfos; } }

        /// <summary>
        /// True when no local IPv4 address lies in the device's subnet, so it is reached over UDP.
        /// </summary>
        public bool DifferentNetwork { get { return _differentNetwork; } }

        public string GridPort1 { get { return GridPort(1); } }
        public string GridPort2 { get { return GridPort(2); } }
        public string GridPort3 { get { return GridPort(3); } }
        public string GridPort4 { get { return GridPort(4); } }
        public string GridPort5 { get { return GridPort(5); } }
        public string GridPort6 { get { return GridPort(6); } }
        public string GridPort7 { get { return GridPort(7); } }
        public string GridPort8 { get { return GridPort(8); } }

        private string GridPort(int portNumber)
        {
            return portNumber <= _devicePortInfos.Count ? _devicePortInfos[portNumber - 1].ToString() : string.Empty;
        }

        public static void FromStream(DeviceInfo deviceInfo, Stream data)
        {
            if (deviceInfo == null)
                throw new DeviceInfoException(DeviceInfoException.RETURN_CODE_DEVICE_INFO_IS_NULL);

            INIParser parser = new INIParser(data);
            try
            {
                deviceInfo._companyName = parser.GetStringValue(SECTION_DEVICE_INFO, SearchResponse.PARAM_KEY_COMPANY_NAME);
                deviceInfo._productFamily = parser.GetStringValue(SECTION_DEVICE_INFO, SearchResponse.PARAM_KEY_PRODUCT_FAMILY);
                deviceInfo._productModelNumber = parser.GetStringValue(SECTION_DEVICE_INFO, SearchResponse.PARAM_KEY_PRODUCT_MODEL_NUMBER);
                deviceInfo._deviceFirmwareVersion = parser.GetStringValue(SECTION_DEVICE_INFO, SearchResponse.PARAM_KEY_DEVICE_FIRMWARE_VERSION);
                deviceInfo._deviceHardwareVersion = parser.GetStringValue(SECTION_DEVICE_INFO, PARAM_KEY_HARDWARE_VERSION);
                deviceInfo._ipAddress = parser.GetStringValue(SECTION_DEVICE_INFO, SearchResponse.PARAM_KEY_IP_ADDRESS);
                deviceInfo._subnetMask = parser.GetStringValue(SECTION_DEVICE_INFO, SearchResponse.PARAM_KEY_SUBNET_MASK);
                deviceInfo._configurationPort = parser.GetIntValue(SECTION_DEVICE_INFO, SearchResponse.PARAM_KEY_CONFIGURATION_PORT);
                deviceInfo._deviceName = parser.GetStringValue(SECTION_DEVICE_INFO, SearchResponse.PARAM_KEY_DEVICE_NAME);
                deviceInfo._macAddress = parser.GetStringValue(SECTION_DEVICE_INFO, SearchResponse.PARAM_KEY_MAC_ADDRESS);
                deviceInfo._linkStatus = parser.GetStringValue(SECTION_DEVICE_INFO, PARAM_KEY_LINK_STATUS);
                deviceInfo._differentNetwork = !IsLocalNetwork(IPAddress.Parse(deviceInfo._ipAddress));
            }
            catch (Exception ex)
            {
                throw new DeviceInfoException(DeviceInfoException.RETURN_CODE_INCORRECT_DEVICE_INFO_SECTION,
                    string.Format(DeviceInfoException.ERROR_MESSAGES_ARRAY[DeviceInfoException.RETURN_CODE_INCORRECT_DEVICE_INFO_SECTION], ex.Message), ex);
            }

            int portsNumber;
            try
            {
                portsNumber = parser.GetIntValue(SECTION_GENERAL, PARAM_KEY_PORTS_NUMBER);
            }
            catch (Exception ex)
            {
                throw new DeviceInfoException(DeviceInfoException.RETURN_CODE_INCORRECT_GENERAL_SECTION,
                    string.Format(DeviceInfoException.ERROR_MESSAGES_ARRAY[DeviceInfoException.RETURN_CODE_INCORRECT_GENERAL_SECTION], ex.Message), ex);
            }
            if (portsNumber < 1 || portsNumber > MAX_PORTS_NUMBER)
                throw new DeviceInfoException(DeviceInfoException.RETURN_CODE_INVALID_PORTS_COUNT);

            deviceInfo._devicePortInfos.Clear();
            for (int i = 1; i <= portsNumber; i++)
                deviceInfo._devicePortInfos.Add(DevicePortInfo.FromParser(i, parser));
        }

        /// <summary>
        /// Whether an address of a local adapter shares its subnet (by that adapter's mask) with
        /// the given address.
        /// </summary>
        private static bool IsLocalNetwork(IPAddress address)
        {
            byte[] target = address.GetAddressBytes();
            foreach (ComputerInfo.AdapterInformation adapter in ComputerInfo.GetAdaptersInformation())
            {
                foreach (KeyValuePair<string, string> ipAndMask in adapter.IpAndMaskCollection)
                {
                    IPAddress local, mask;
                    if (!IPAddress.TryParse(ipAndMask.Key, out local) || !IPAddress.TryParse(ipAndMask.Value, out mask))
                        continue;
                    byte[] localBytes = local.GetAddressBytes();
                    byte[] maskBytes = mask.GetAddressBytes();
                    if (localBytes.Length != target.Length || maskBytes.Length != target.Length)
                        continue;
                    bool same = true;
                    for (int i = 0; i < target.Length; i++)
                        same &= (localBytes[i] & maskBytes[i]) == (target[i] & maskBytes[i]);
                    if (same)
                        return true;
                }
            }
            return false;
        }
    }
}
