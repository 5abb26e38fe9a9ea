// Stand-in for the virtual COM port driver: the program installs and removes virtual serial
// ports through it. This stand-in keeps the ports it was given in memory for the life of the
// program; no driver is installed and no COM port appears on the machine.
using System;
using System.Collections.Generic;

namespace SerialServerManager
{
    /// <summary>
    /// A virtual COM port that forwards to one port of a device.
    /// </summary>
    public class PortInfo
    {
        private string _ipAddress;
        private string _comPort;
        private int _portNumber;
        private string _deviceName;

        public PortInfo(string ipAddress, string comPort, int portNumber)
        {
            _ipAddress = ipAddress;
            _comPort = comPort;
            _portNumber = portNumber;
        }

        public string IpAddress { get { return _ipAddress; } }
        public string ComPort { get { return _comPort; } }
        public int PortNumber { get { return _portNumber; } }

        public string Device_Name
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }

        public override string ToString()
        {
            return string.Format("{0} - {1} {2} port {3}", _comPort, _deviceName, _ipAddress, _portNumber);
        }
    }

    public class PortManager
    {
        private static readonly List<PortInfo> _ports = new List<PortInfo>();

        public void AddPort(PortInfo info)
        {
            lock (_ports)
            {
                foreach (PortInfo port in _ports)
                {
                    if (port.ComPort == info.ComPort)
                        throw new Exception(string.Format("{0} is already installed.", info.ComPort));
                }
                _ports.Add(info);
            }
        }

        public List<PortInfo> GetPorts()
        {
            lock (_ports)
            {
                return new List<PortInfo>(_ports);
            }
        }

        public void RemovePort(PortInfo info)
        {
            lock (_ports)
            {
                _ports.Remove(info);
            }
        }
    }
}
