using System;

namespace SerialServerManager.Messages
{
    /// <summary>
    /// The text an enum member is written as on the wire; Common.GetEnumsDescription reads it and
    /// falls back to the member name where there is none.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class Description : Attribute
    {
        private string _text;

        public Description(string text)
        {
            _text = text;
        }

        public string Text
        {
            get { return _text; }
        }
    }

    public enum DHCPMode
    {
        [Description("static")] StaticIP,
        [Description("dhcp")] DHCP
    }

    public enum SerialPortMode
    {
        RS232,
        RS422,
        RS485
    }

    /// <summary>
    /// Value and description are both the rate, since SerialSettings writes the number and reads
    /// it back by description.
    /// </summary>
    public enum BaudRate
    {
        [Description("300")] br300 = 300,
        [Description("600")] br600 = 600,
        [Description("1200")] br1200 = 1200,
        [Description("2400")] br2400 = 2400,
        [Description("4800")] br4800 = 4800,
        [Description("9600")] br9600 = 9600,
        [Description("19200")] br19200 = 19200,
        [Description("38400")] br38400 = 38400,
        [Description("57600")] br57600 = 57600,
        [Description("115200")] br115200 = 115200,
        [Description("230400")] br230400 = 230400
    }

    /// <summary>
    /// Value and description are both the number of bits, as for BaudRate.
    /// </summary>
    public enum DataBits
    {
        [Description("5")] db5 = 5,
        [Description("6")] db6 = 6,
        [Description("7")] db7 = 7,
        [Description("8")] db8 = 8
    }

    public enum StopBits
    {
        [Description("1")] sb1,
        [Description("2")] sb2
    }

    /// <summary>None, odd, even, mark, space.</summary>
    public enum Parity
    {
        N,
        O,
        E,
        M,
        S
    }

    /// <summary>None, hardware (RTS/CTS), software (XON/XOFF).</summary>
    public enum FlowControl
    {
        N,
        HW,
        SW
    }

    public enum Protocol
    {
        TCP,
        UDP,
        VCOM,
        PAIRED
    }

    public enum TcpConnectionMode
    {
        Client,
        Server
    }

    public enum ConnectOn
    {
        Data,
        Startup
    }

    public enum UDPSendReceiveMode
    {
        Nobody,
        Broadcast,
        Unicast,
        UnicastRange
    }

    public enum OptionEnableState
    {
        False,
        True
    }

    public enum ConnectionFilterMode
    {
        None,
        IPAddress,
        IPAddressRange
    }

    public enum EPANetworkWatchdogMode
    {
        ECFG_PANW_CONNECTION_IDLE,
        ECFG_PANW_KEEPALIVE
    }
}
