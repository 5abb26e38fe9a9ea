/*
 * Holds the settings of one network socket and converts them to and from one section of INI-style
 * text in a stream. The constructor fills every field through SetDefaultValues, and the public
 * properties are plain get/set wrappers over the private fields. ToStream writes only the keys
 * that the chosen protocol and modes make relevant, and uses per-slot helpers for the four
 * numbered entries of each address list before rewinding the stream. FromStream builds the same
 * section name for the given port number and follows the same protocol and mode branches. A field
 * outside the branch that FromStream takes keeps whatever value the object already held.
 */
using System;
using System.Collections.Generic;
using SerialServerManager;

namespace SerialServerManager.Messages
{
    /// <summary>
    /// A flat record of socket options. Each address list has four numbered slots, and each slot
    /// has its own enable flag, so entry n of a list is spread over several fields ending in _n
    /// rather than kept in an array. The serialization helpers and FromStream pick a slot by
    /// switching on its number, so adding a fifth slot means new fields, properties, defaults,
    /// switch cases and loop bounds in every one of those places.
    /// </summary>
    public class SocketSettings
    {
        /// <summary>
        /// Chooses the top-level branch in both ToStream and FromStream. TCP and PAIRED share the
        /// TCP path and UDP takes the send/receive path. For any other value, only the protocol key
        /// itself is written or read.
        /// </summary>
        private Protocol _network_protocol;
        /// <summary>
        /// Used only when the protocol is TCP or PAIRED. Client selects the connect-to group below.
        /// ToStream writes the listen, client-limit and connection-filter group for every other
        /// value, while FromStream reads that group only for Server.
        /// </summary>
        private TcpConnectionMode _tcp_mode;
        /// <summary>
        /// The connect-to address, port and Connect_on value are written and read together, and
        /// only in TCP client mode.
        /// </summary>
        private string _connect_to_address;
        private UInt16 _connect_to_port;
        private ConnectOn _connect_on;
        /// <summary>
        /// Server-side values. Maximum_clients is a Byte, so it holds 0 to 255; FromStream reads it
        /// with GetByteValue and ToStream writes it with ToString, so 8 is written as the text 8.
        /// </summary>
        private UInt16 _listen_on_port;
        private Byte _maximum_clients;
        /// <summary>
        /// Send_to_mode picks which send group is serialized. Broadcast uses only Send_to_port,
        /// Unicast uses the four address/port slots, and UnicastRange uses the four
        /// low/high/range-port slots; any other value, such as Nobody, uses none of them.
        /// </summary>
        private UDPSendReceiveMode _send_to_mode;
        private UInt16 _send_to_port;
        /// <summary>
        /// Unicast send slots 1 to 4. Address n pairs with Send_to_port_n, and both are written
        /// only when Send_to_enabled_n is True.
        /// </summary>
        private string _send_to_address_1;
        private string _send_to_address_2;
        private string _send_to_address_3;
        private string _send_to_address_4;
        private UInt16 _send_to_port_1;
        private UInt16 _send_to_port_2;
        private UInt16 _send_to_port_3;
        private UInt16 _send_to_port_4;
        /// <summary>
        /// Range send slots. Slot n combines Send_to_address_low_n, Send_to_address_high_n and this
        /// range port, and is gated by Send_to_range_enabled_n; the three values are always written
        /// or read as a group.
        /// </summary>
        private UInt16 _send_to_range_port_1;
        private UInt16 _send_to_range_port_2;
        private UInt16 _send_to_range_port_3;
        private UInt16 _send_to_range_port_4;
        private string _send_to_address_low_1;
        private string _send_to_address_low_2;
        private string _send_to_address_low_3;
        private string _send_to_address_low_4;
        private string _send_to_address_high_1;
        private string _send_to_address_high_2;
        private string _send_to_address_high_3;
        private string _send_to_address_high_4;
        /// <summary>
        /// The receive side mirrors the send side field for field. Receive_from_mode chooses
        /// between the single Receive_from_port, the unicast slots and the range slots in the same
        /// way that Send_to_mode does for sending.
        /// </summary>
        private UDPSendReceiveMode _receive_from_mode;
        private UInt16 _receive_from_port;
        private string _receive_from_address_1;
        private string _receive_from_address_2;
        private string _receive_from_address_3;
        private string _receive_from_address_4;
        private UInt16 _receive_from_port_1;
        private UInt16 _receive_from_port_2;
        private UInt16 _receive_from_port_3;
        private UInt16 _receive_from_port_4;
        private UInt16 _receive_from_range_port_1;
        private UInt16 _receive_from_range_port_2;
        private UInt16 _receive_from_range_port_3;
        private UInt16 _receive_from_range_port_4;
        private string _receive_from_address_low_1;
        private string _receive_from_address_low_2;
        private string _receive_from_address_low_3;
        private string _receive_from_address_low_4;
        private string _receive_from_address_high_1;
        private string _receive_from_address_high_2;
        private string _receive_from_address_high_3;
        private string _receive_from_address_high_4;
        /// <summary>
        /// Enable flags, one per numbered slot. A slot whose flag is not True is left out of what
        /// ToStream writes. FromStream sets each flag from whether the slot's keys pass
        /// IsParamaterEnabled, not from a stored flag key.
        /// </summary>
        private OptionEnableState _receive_from_range_enabled_1;
        private OptionEnableState _receive_from_range_enabled_2;
        private OptionEnableState _receive_from_range_enabled_3;
        private OptionEnableState _receive_from_range_enabled_4;
        private OptionEnableState _receive_from_enabled_1;
        private OptionEnableState _receive_from_enabled_2;
        private OptionEnableState _receive_from_enabled_3;
        private OptionEnableState _receive_from_enabled_4;
        private OptionEnableState _send_to_range_enabled_1;
        private OptionEnableState _send_to_range_enabled_2;
        private OptionEnableState _send_to_range_enabled_3;
        private OptionEnableState _send_to_range_enabled_4;
        private OptionEnableState _send_to_enabled_1;
        private OptionEnableState _send_to_enabled_2;
        private OptionEnableState _send_to_enabled_3;
        private OptionEnableState _send_to_enabled_4;
        /// <summary>
        /// Connection filter values apply only to a TCP or PAIRED socket outside client mode. The
        /// mode chooses between the single-address slots and the low/high range slots; unlike the
        /// UDP slots, these slots carry no port.
        /// </summary>
        private ConnectionFilterMode _connection_filter_mode;
        private OptionEnableState _connection_filter_enabled_1;
        private OptionEnableState _connection_filter_enabled_2;
        private OptionEnableState _connection_filter_enabled_3;
        private OptionEnableState _connection_filter_enabled_4;
        private string _connection_filter_address_1;
        private string _connection_filter_address_2;
        private string _connection_filter_address_3;
        private string _connection_filter_address_4;
        private OptionEnableState _connection_filter_range_enabled_1;
        private OptionEnableState _connection_filter_range_enabled_2;
        private OptionEnableState _connection_filter_range_enabled_3;
        private OptionEnableState _connection_filter_range_enabled_4;
        private string _connection_filter_address_low_1;
        private string _connection_filter_address_low_2;
        private string _connection_filter_address_low_3;
        private string _connection_filter_address_low_4;
        private string _connection_filter_address_high_1;
        private string _connection_filter_address_high_2;
        private string _connection_filter_address_high_3;
        private string _connection_filter_address_high_4;

        /// <summary>
        /// Every property below is a direct pass-through to its backing field with no checks, so a
        /// null string, an empty address or port 0 is accepted and stored as given.
        /// </summary>
        public OptionEnableState Receive_from_range_enabled_1
        {
            get { return _receive_from_range_enabled_1; }
            set { _receive_from_range_enabled_1 = value; }
        }
        public OptionEnableState Receive_from_range_enabled_2
        {
            get { return _receive_from_range_enabled_2; }
            set { _receive_from_range_enabled_2 = value; }
        }
        public OptionEnableState Receive_from_range_enabled_3
        {
            get { return _receive_from_range_enabled_3; }
            set { _receive_from_range_enabled_3 = value; }
        }
        public OptionEnableState Receive_from_range_enabled_4
        {
            get { return _receive_from_range_enabled_4; }
            set { _receive_from_range_enabled_4 = value; }
        }
        public OptionEnableState Receive_from_enabled_1
        {
            get { return _receive_from_enabled_1; }
            set { _receive_from_enabled_1 = value; }
        }
        public OptionEnableState Receive_from_enabled_2
        {
            get { return _receive_from_enabled_2; }
            set { _receive_from_enabled_2 = value; }
        }
        public OptionEnableState Receive_from_enabled_3
        {
            get { return _receive_from_enabled_3; }
            set { _receive_from_enabled_3 = value; }
        }
        public OptionEnableState Receive_from_enabled_4
        {
            get { return _receive_from_enabled_4; }
            set { _receive_from_enabled_4 = value; }
        }
        /// <summary>
        /// Read by ToStream and FromStream only after the send side has been handled. Its value
        /// alone decides which receive fields are written or read.
        /// </summary>
        public UDPSendReceiveMode Receive_from_mode
        {
            get { return _receive_from_mode; }
            set { _receive_from_mode = value; }
        }
        public OptionEnableState Send_to_range_enabled_1
        {
            get { return _send_to_range_enabled_1; }
            set { _send_to_range_enabled_1 = value; }
        }
        public OptionEnableState Send_to_range_enabled_2
        {
            get { return _send_to_range_enabled_2; }
            set { _send_to_range_enabled_2 = value; }
        }
        public OptionEnableState Send_to_range_enabled_3
        {
            get { return _send_to_range_enabled_3; }
            set { _send_to_range_enabled_3 = value; }
        }
        public OptionEnableState Send_to_range_enabled_4
        {
            get { return _send_to_range_enabled_4; }
            set { _send_to_range_enabled_4 = value; }
        }
        public OptionEnableState Send_to_enabled_1
        {
            get { return _send_to_enabled_1; }
            set { _send_to_enabled_1 = value; }
        }
        public OptionEnableState Send_to_enabled_2
        {
            get { return _send_to_enabled_2; }
            set { _send_to_enabled_2 = value; }
        }
        public OptionEnableState Send_to_enabled_3
        {
            get { return _send_to_enabled_3; }
            set { _send_to_enabled_3 = value; }
        }
        public OptionEnableState Send_to_enabled_4
        {
            get { return _send_to_enabled_4; }
            set { _send_to_enabled_4 = value; }
        }
        /// <summary>
        /// The four Connection_filter_enabled flags are consulted only when Connection_filter_mode
        /// is IPAddress. In IPAddressRange mode, the Connection_filter_range_enabled flags are used
        /// instead.
        /// </summary>
        public OptionEnableState Connection_filter_enabled_1
        {
            get { return _connection_filter_enabled_1; }
            set { _connection_filter_enabled_1 = value; }
        }
        public OptionEnableState Connection_filter_enabled_2
        {
            get { return _connection_filter_enabled_2; }
            set { _connection_filter_enabled_2 = value; }
        }
        public OptionEnableState Connection_filter_enabled_3
        {
            get { return _connection_filter_enabled_3; }
            set { _connection_filter_enabled_3 = value; }
        }
        public OptionEnableState Connection_filter_enabled_4
        {
            get { return _connection_filter_enabled_4; }
            set { _connection_filter_enabled_4 = value; }
        }
        /// <summary>
        /// A single filter address is written under the connection_filter_address key with the slot
        /// suffix, and only when the matching enable flag is True.
        /// </summary>
        public string Connection_filter_address_1
        {
            get { return _connection_filter_address_1; }
            set { _connection_filter_address_1 = value; }
        }
        public string Connection_filter_address_2
        {
            get { return _connection_filter_address_2; }
            set { _connection_filter_address_2 = value; }
        }
        public string Connection_filter_address_3
        {
            get { return _connection_filter_address_3; }
            set { _connection_filter_address_3 = value; }
        }
        public string Connection_filter_address_4
        {
            get { return _connection_filter_address_4; }
            set { _connection_filter_address_4 = value; }
        }
        /// <summary>
        /// The range filter flags gate the low/high address pair of the same slot number.
        /// FromStream sets them only when the filter mode is IPAddressRange.
        /// </summary>
        public OptionEnableState Connection_filter_range_enabled_1
        {
            get { return _connection_filter_range_enabled_1; }
            set { _connection_filter_range_enabled_1 = value; }
        }
        public OptionEnableState Connection_filter_range_enabled_2
        {
            get { return _connection_filter_range_enabled_2; }
            set { _connection_filter_range_enabled_2 = value; }
        }
        public OptionEnableState Connection_filter_range_enabled_3
        {
            get { return _connection_filter_range_enabled_3; }
            set { _connection_filter_range_enabled_3 = value; }
        }
        public OptionEnableState Connection_filter_range_enabled_4
        {
            get { return _connection_filter_range_enabled_4; }
            set { _connection_filter_range_enabled_4 = value; }
        }
        public string Connection_filter_address_low_1
        {
            get { return _connection_filter_address_low_1; }
            set { _connection_filter_address_low_1 = value; }
        }
        public string Connection_filter_address_low_2
        {
            get { return _connection_filter_address_low_2; }
            set { _connection_filter_address_low_2 = value; }
        }
        public string Connection_filter_address_low_3
        {
            get { return _connection_filter_address_low_3; }
            set { _connection_filter_address_low_3 = value; }
        }
        public string Connection_filter_address_low_4
        {
            get { return _connection_filter_address_low_4; }
            set { _connection_filter_address_low_4 = value; }
        }
        public string Connection_filter_address_high_1
        {
            get { return _connection_filter_address_high_1; }
            set { _connection_filter_address_high_1 = value; }
        }
        public string Connection_filter_address_high_2
        {
            get { return _connection_filter_address_high_2; }
            set { _connection_filter_address_high_2 = value; }
        }
        public string Connection_filter_address_high_3
        {
            get { return _connection_filter_address_high_3; }
            set { _connection_filter_address_high_3 = value; }
        }
        public string Connection_filter_address_high_4
        {
            get { return _connection_filter_address_high_4; }
            set { _connection_filter_address_high_4 = value; }
        }
        /// <summary>
        /// With None, ToStream still writes the mode key but no filter slots, and FromStream reads
        /// no filter keys at all. As a result, the filter flags keep their earlier values after
        /// reading.
        /// </summary>
        public ConnectionFilterMode Connection_filter_mode
        {
            get { return _connection_filter_mode; }
            set { _connection_filter_mode = value; }
        }
        /// <summary>
        /// ToStream writes this before any other key, and FromStream reads it first, because every
        /// other key is written or looked up only inside the branch this value selects.
        /// </summary>
        public Protocol Network_protocol
        {
            get { return _network_protocol; }
            set { _network_protocol = value; }
        }
        public TcpConnectionMode Tcp_mode
        {
            get { return _tcp_mode; }
            set { _tcp_mode = value; }
        }
        /// <summary>
        /// Stored as text and written unchanged. Nothing here parses or checks the address format.
        /// </summary>
        public string Connect_to_address
        {
            get { return _connect_to_address; }
            set { _connect_to_address = value; }
        }
        public UInt16 Connect_to_port
        {
            get { return _connect_to_port; }
            set { _connect_to_port = value; }
        }
        public ConnectOn Connect_on
        {
            get { return _connect_on; }
            set { _connect_on = value; }
        }
        /// <summary>
        /// Written and read only when the socket is not in client mode. ToStream converts it with
        /// ToString, and FromStream reads it with GetuShortValue.
        /// </summary>
        public UInt16 Listen_on_port
        {
            get { return _listen_on_port; }
            set { _listen_on_port = value; }
        }
        /// <summary>
        /// Byte type caps the value at 255. FromStream reads it with GetByteValue so the result
        /// already has this field's type.
        /// </summary>
        public Byte Maximum_clients
        {
            get { return _maximum_clients; }
            set { _maximum_clients = value; }
        }
        /// <summary>
        /// Selects the send group. ToStream writes the mode key itself in every UDP case, including
        /// modes that add no further keys.
        /// </summary>
        public UDPSendReceiveMode Send_to_mode
        {
            get { return _send_to_mode; }
            set { _send_to_mode = value; }
        }
        /// <summary>
        /// The broadcast send port, written under the unsuffixed send_to_port key. The unicast
        /// slots write the same base key followed by _1 to _4, and only that suffix keeps the two
        /// uses apart.
        /// </summary>
        public UInt16 Send_to_port
        {
            get { return _send_to_port; }
            set { _send_to_port = value; }
        }
        public string Send_to_address_1
        {
            get { return _send_to_address_1; }
            set { _send_to_address_1 = value; }
        }
        public string Send_to_address_2
        {
            get { return _send_to_address_2; }
            set { _send_to_address_2 = value; }
        }
        public string Send_to_address_3
        {
            get { return _send_to_address_3; }
            set { _send_to_address_3 = value; }
        }
        public string Send_to_address_4
        {
            get { return _send_to_address_4; }
            set { _send_to_address_4 = value; }
        }
        /// <summary>
        /// Unicast slot ports are UInt16, so any value from 0 to 65535 is accepted; the defaults
        /// set each one to 1.
        /// </summary>
        public UInt16 Send_to_port_1
        {
            get { return _send_to_port_1; }
            set { _send_to_port_1 = value; }
        }
        public UInt16 Send_to_port_2
        {
            get { return _send_to_port_2; }
            set { _send_to_port_2 = value; }
        }
        public UInt16 Send_to_port_3
        {
            get { return _send_to_port_3; }
            set { _send_to_port_3 = value; }
        }
        public UInt16 Send_to_port_4
        {
            get { return _send_to_port_4; }
            set { _send_to_port_4 = value; }
        }
        /// <summary>
        /// Range ports are separate from the unicast ports, so switching Send_to_mode between
        /// Unicast and UnicastRange keeps both sets of values on the object.
        /// </summary>
        public UInt16 Send_to_range_port_1
        {
            get { return _send_to_range_port_1; }
            set { _send_to_range_port_1 = value; }
        }
        public UInt16 Send_to_range_port_2
        {
            get { return _send_to_range_port_2; }
            set { _send_to_range_port_2 = value; }
        }
        public UInt16 Send_to_range_port_3
        {
            get { return _send_to_range_port_3; }
            set { _send_to_range_port_3 = value; }
        }
        public UInt16 Send_to_range_port_4
        {
            get { return _send_to_range_port_4; }
            set { _send_to_range_port_4 = value; }
        }
        /// <summary>
        /// The low and high range addresses are plain strings. Nothing here compares them or checks
        /// that low does not exceed high.
        /// </summary>
        public string Send_to_address_low_1
        {
            get { return _send_to_address_low_1; }
            set { _send_to_address_low_1 = value; }
        }
        public string Send_to_address_low_2
        {
            get { return _send_to_address_low_2; }
            set { _send_to_address_low_2 = value; }
        }
        public string Send_to_address_low_3
        {
            get { return _send_to_address_low_3; }
            set { _send_to_address_low_3 = value; }
        }
        public string Send_to_address_low_4
        {
            get { return _send_to_address_low_4; }
            set { _send_to_address_low_4 = value; }
        }
        public string Send_to_address_high_1
        {
            get { return _send_to_address_high_1; }
            set { _send_to_address_high_1 = value; }
        }
        public string Send_to_address_high_2
        {
            get { return _send_to_address_high_2; }
            set { _send_to_address_high_2 = value; }
        }
        public string Send_to_address_high_3
        {
            get { return _send_to_address_high_3; }
            set { _send_to_address_high_3 = value; }
        }
        public string Send_to_address_high_4
        {
            get { return _send_to_address_high_4; }
            set { _send_to_address_high_4 = value; }
        }
        /// <summary>
        /// The broadcast receive port, written under the unsuffixed receive_from_port key. The
        /// receive unicast slots append _n to the same base key.
        /// </summary>
        public UInt16 Receive_from_port
        {
            get { return _receive_from_port; }
            set { _receive_from_port = value; }
        }
        public string Receive_from_address_1
        {
            get { return _receive_from_address_1; }
            set { _receive_from_address_1 = value; }
        }
        public string Receive_from_address_2
        {
            get { return _receive_from_address_2; }
            set { _receive_from_address_2 = value; }
        }
        public string Receive_from_address_3
        {
            get { return _receive_from_address_3; }
            set { _receive_from_address_3 = value; }
        }
        public string Receive_from_address_4
        {
            get { return _receive_from_address_4; }
            set { _receive_from_address_4 = value; }
        }
        /// <summary>
        /// Written by Receive_From_Enabled_ToStream together with Receive_from_address_n, and only
        /// when Receive_from_enabled_n is True.
        /// </summary>
        public UInt16 Receive_from_port_1
        {
            get { return _receive_from_port_1; }
            set { _receive_from_port_1 = value; }
        }
        public UInt16 Receive_from_port_2
        {
            get { return _receive_from_port_2; }
            set { _receive_from_port_2 = value; }
        }
        public UInt16 Receive_from_port_3
        {
            get { return _receive_from_port_3; }
            set { _receive_from_port_3 = value; }
        }
        public UInt16 Receive_from_port_4
        {
            get { return _receive_from_port_4; }
            set { _receive_from_port_4 = value; }
        }
        /// <summary>
        /// Receive range ports follow the same pattern as the send range ports and are gated by
        /// Receive_from_range_enabled_n.
        /// </summary>
        public UInt16 Receive_from_range_port_1
        {
            get { return _receive_from_range_port_1; }
            set { _receive_from_range_port_1 = value; }
        }
        public UInt16 Receive_from_range_port_2
        {
            get { return _receive_from_range_port_2; }
            set { _receive_from_range_port_2 = value; }
        }
        public UInt16 Receive_from_range_port_3
        {
            get { return _receive_from_range_port_3; }
            set { _receive_from_range_port_3 = value; }
        }
        public UInt16 Receive_from_range_port_4
        {
            get { return _receive_from_range_port_4; }
            set { _receive_from_range_port_4 = value; }
        }
        /// <summary>
        /// Low/high receive addresses for slot n are written together with the slot's range port by
        /// Receive_From_Range_Enabled_ToStream.
        /// </summary>
        public string Receive_from_address_low_1
        {
            get { return _receive_from_address_low_1; }
            set { _receive_from_address_low_1 = value; }
        }
        public string Receive_from_address_low_2
        {
            get { return _receive_from_address_low_2; }
            set { _receive_from_address_low_2 = value; }
        }
        public string Receive_from_address_low_3
        {
            get { return _receive_from_address_low_3; }
            set { _receive_from_address_low_3 = value; }
        }
        public string Receive_from_address_low_4
        {
            get { return _receive_from_address_low_4; }
            set { _receive_from_address_low_4 = value; }
        }
        public string Receive_from_address_high_1
        {
            get { return _receive_from_address_high_1; }
            set { _receive_from_address_high_1 = value; }
        }
        public string Receive_from_address_high_2
        {
            get { return _receive_from_address_high_2; }
            set { _receive_from_address_high_2 = value; }
        }
        public string Receive_from_address_high_3
        {
            get { return _receive_from_address_high_3; }
            set { _receive_from_address_high_3 = value; }
        }
        public string Receive_from_address_high_4
        {
            get { return _receive_from_address_high_4; }
            set { _receive_from_address_high_4 = value; }
        }

        /// <summary>
        /// Every new instance starts from the defaults. FromStream assigns only fields in the
        /// active branch, so with a freshly built object, every field it does not read stays at
        /// these defaults.
        /// </summary>
        public SocketSettings()
        {
            this.SetDefaultValues();
        }

        public void SetDefaultValues()
        {
            this.Connect_on = ConnectOn.Data;
            this.Connect_to_address = "0.0.0.0";
            this.Connect_to_port = 1;
            this.Connection_filter_address_1 = "0.0.0.0";
            this.Connection_filter_address_2 = "0.0.0.0";
            this.Connection_filter_address_3 = "0.0.0.0";
            this.Connection_filter_address_4 = "0.0.0.0";
            this.Connection_filter_address_high_1 = "0.0.0.0";
            this.Connection_filter_address_high_2 = "0.0.0.0";
            this.Connection_filter_address_high_3 = "0.0.0.0";
            this.Connection_filter_address_high_4 = "0.0.0.0";
            this.Connection_filter_address_low_1 = "0.0.0.0";
            this.Connection_filter_address_low_2 = "0.0.0.0";
            this.Connection_filter_address_low_3 = "0.0.0.0";
            this.Connection_filter_address_low_4 = "0.0.0.0";
            // All slot flags start False, so if a list mode is chosen later without enabling any
            // slot, the helpers write nothing for those slots.
            this.Connection_filter_enabled_1 = OptionEnableState.False;
            this.Connection_filter_enabled_2 = OptionEnableState.False;
            this.Connection_filter_enabled_3 = OptionEnableState.False;
            this.Connection_filter_enabled_4 = OptionEnableState.False;
            this.Connection_filter_mode = ConnectionFilterMode.None;
            this.Connection_filter_range_enabled_1 = OptionEnableState.False;
            this.Connection_filter_range_enabled_2 = OptionEnableState.False;
            this.Connection_filter_range_enabled_3 = OptionEnableState.False;
            this.Connection_filter_range_enabled_4 = OptionEnableState.False;
            this.Listen_on_port = 1;
            this.Maximum_clients = 1;
            // TCP together with the Client mode set below sends a default object down the client
            // branch of ToStream.
            this.Network_protocol = Protocol.TCP;
            this.Receive_from_address_1 = "0.0.0.0";
            this.Receive_from_address_2 = "0.0.0.0";
            this.Receive_from_address_3 = "0.0.0.0";
            this.Receive_from_address_4 = "0.0.0.0";
            this.Receive_from_address_high_1 = "0.0.0.0";
            this.Receive_from_address_high_2 = "0.0.0.0";
            this.Receive_from_address_high_3 = "0.0.0.0";
            this.Receive_from_address_high_4 = "0.0.0.0";
            this.Receive_from_address_low_1 = "0.0.0.0";
            this.Receive_from_address_low_2 = "0.0.0.0";
            this.Receive_from_address_low_3 = "0.0.0.0";
            this.Receive_from_address_low_4 = "0.0.0.0";
            this.Receive_from_enabled_1 = OptionEnableState.False;
            this.Receive_from_enabled_2 = OptionEnableState.False;
            this.Receive_from_enabled_3 = OptionEnableState.False;
            this.Receive_from_enabled_4 = OptionEnableState.False;
            // Nobody matches none of the UDP cases. If the protocol is later set to UDP without
            // changing the modes, a default object writes only the protocol and the two mode keys.
            this.Receive_from_mode = UDPSendReceiveMode.Nobody;
            this.Receive_from_port = 1;
            this.Receive_from_port_1 = 1;
            this.Receive_from_port_2 = 1;
            this.Receive_from_port_3 = 1;
            this.Receive_from_port_4 = 1;
            this.Receive_from_range_enabled_1 = OptionEnableState.False;
            this.Receive_from_range_enabled_2 = OptionEnableState.False;
            this.Receive_from_range_enabled_3 = OptionEnableState.False;
            this.Receive_from_range_enabled_4 = OptionEnableState.False;
            this.Receive_from_range_port_1 = 1;
            this.Receive_from_range_port_2 = 1;
            this.Receive_from_range_port_3 = 1;
            this.Receive_from_range_port_4 = 1;
            this.Send_to_address_1 = "0.0.0.0";
            this.Send_to_address_2 = "0.0.0.0";
            this.Send_to_address_3 = "0.0.0.0";
            this.Send_to_address_4 = "0.0.0.0";
            this.Send_to_address_high_1 = "0.0.0.0";
            this.Send_to_address_high_2 = "0.0.0.0";
            this.Send_to_address_high_3 = "0.0.0.0";
            this.Send_to_address_high_4 = "0.0.0.0";
            this.Send_to_address_low_1 = "0.0.0.0";
            this.Send_to_address_low_2 = "0.0.0.0";
            this.Send_to_address_low_3 = "0.0.0.0";
            this.Send_to_address_low_4 = "0.0.0.0";
            this.Send_to_enabled_1 = OptionEnableState.False;
            this.Send_to_enabled_2 = OptionEnableState.False;
            this.Send_to_enabled_3 = OptionEnableState.False;
            this.Send_to_enabled_4 = OptionEnableState.False;
            this.Send_to_mode = UDPSendReceiveMode.Nobody;
            this.Send_to_port = 1;
            this.Send_to_port_1 = 1;
            this.Send_to_port_2 = 1;
            this.Send_to_port_3 = 1;
            this.Send_to_port_4 = 1;
            this.Send_to_range_enabled_1 = OptionEnableState.False;
            this.Send_to_range_enabled_2 = OptionEnableState.False;
            this.Send_to_range_enabled_3 = OptionEnableState.False;
            this.Send_to_range_enabled_4 = OptionEnableState.False;
            this.Send_to_range_port_1 = 1;
            this.Send_to_range_port_2 = 1;
            this.Send_to_range_port_3 = 1;
            this.Send_to_range_port_4 = 1;
            this.Tcp_mode = TcpConnectionMode.Client;
        }

        /// <summary>
        /// Writes networkData into serializationStream as the socket section for portNumber. The
        /// parser first receives the section name, then the protocol and mode keys, then only those
        /// numbered slots whose enable flag is True. At the end the stream is rewound to position
        /// 0. A null networkData returns at once, so nothing is written and the stream position is
        /// left unchanged.
        /// </summary>
        public static void ToStream(System.IO.Stream serializationStream, SocketSettings networkData, int portNumber)
        {
            if (networkData == null) { return; }

            // One parser wraps the stream for the whole call. The helpers receive it as a
            // parameter, so all writes go through the same parser object in call order.
            INIParser parser= new  INIParser( serializationStream);
            // The section name is built from socketSectionNameTemplate and portNumber. FromStream
            // builds the same string to find its values, so a round trip needs the same port
            // number on both sides.
            parser.SetValue(string.Format(ConfigurationRequest.socketSectionNameTemplate, portNumber));

            // ------------------------ Network Protocol Parameters ------------------
            parser.SetValue(ConfigurationRequest.network_protocol, Common.GetEnumsDescription(networkData.Network_protocol));
            // PAIRED is handled exactly like TCP. A protocol value other than TCP, PAIRED or UDP
            // skips both branches, leaving only the protocol key written.
            if (networkData.Network_protocol == Protocol.TCP || networkData.Network_protocol == Protocol.PAIRED)
            {
                parser.SetValue(ConfigurationRequest.tcp_mode, Common.GetEnumsDescription(networkData.Tcp_mode));

                // Client writes the connect-to trio. Every other Tcp_mode value goes to the else
                // branch and is written as the listening set.
                if (networkData.Tcp_mode == TcpConnectionMode.Client)
                {
                    parser.SetValue(ConfigurationRequest.connect_to_address, networkData.Connect_to_address);
                    parser.SetValue(ConfigurationRequest.connect_to_port, networkData.Connect_to_port.ToString());
                    parser.SetValue(ConfigurationRequest.connect_on, Common.GetEnumsDescription(networkData.Connect_on));
                }
                else
                {
                    parser.SetValue(ConfigurationRequest.listen_on_port, networkData.Listen_on_port.ToString());
                    parser.SetValue(ConfigurationRequest.maximum_clients, networkData.Maximum_clients.ToString());
                    parser.SetValue(ConfigurationRequest.connection_filter_mode, Common.GetEnumsDescription(networkData.Connection_filter_mode));
                    // In this branch the filter mode key is always written, but slots follow only
                    // for IPAddress or IPAddressRange. With None, nothing more is added.
                    if (networkData.Connection_filter_mode == ConnectionFilterMode.IPAddress)
                    {
                        // x runs from 1 to 4 because the upper bound is exclusive, covering the
                        // four numbered slots. The helper decides for each slot whether anything
                        // is written.
                        for (int x = 1; x < 5; x++)
                        {
                            Connection_filter_enabled_ToStream(parser, networkData, x);
                        }
                    }
                    else if (networkData.Connection_filter_mode == ConnectionFilterMode.IPAddressRange)
                    {
                        // Range filter slots write a low and a high address per enabled slot and
                        // no port.
                        for (int x = 1; x < 5; x++)
                        {
                            Connection_filter_range_enabled_ToStream(parser, networkData, x);
                        }
                    }
                }
            }
            else if (networkData.Network_protocol == Protocol.UDP)
            {
                // UDP writes the send side and then the receive side. The two sides are
                // independent, so, for example, a Broadcast send can be combined with a Unicast
                // receive.
                parser.SetValue(ConfigurationRequest.send_to_mode, Common.GetEnumsDescription(networkData.Send_to_mode));
                // Broadcast needs only the single Send_to_port. Unicast and UnicastRange write up
                // to four slots, and any other mode writes just the mode key above.
                if (networkData.Send_to_mode == UDPSendReceiveMode.Broadcast)
                {
                    parser.SetValue(ConfigurationRequest.send_to_port, networkData.Send_to_port.ToString());
                }
                else if (networkData.Send_to_mode == UDPSendReceiveMode.Unicast)
                {
                    // Each call checks one slot. If only slots 1 and 3 are enabled, keys ending in
                    // _1 and _3 are written, and slots 2 and 4 add nothing.
                    for (int x = 1; x < 5; x++)
                    {
                        Send_To_Enabled_ToStream(parser, networkData, x);
                    }
                }
                else if (networkData.Send_to_mode == UDPSendReceiveMode.UnicastRange)
                {
                    // Each range slot writes three keys when enabled, so four enabled slots
                    // produce twelve keys.
                    for (int x = 1; x < 5; x++)
                    {
                        Send_To_Range_Enabled_ToStream(parser, networkData, x);
                    }
                }

                // The receive mode key is written even when the send side wrote no slots, so both
                // mode keys are always present for UDP.
                parser.SetValue(ConfigurationRequest.receive_from_mode, Common.GetEnumsDescription(networkData.Receive_from_mode));
                if (networkData.Receive_from_mode == UDPSendReceiveMode.Broadcast)
                {
                    // Broadcast receive uses the unsuffixed receive_from_port key. The unicast
                    // receive slots use receive_from_port followed by _1 to _4.
                    parser.SetValue(ConfigurationRequest.receive_from_port, networkData.Receive_from_port.ToString());

                }
                else if (networkData.Receive_from_mode == UDPSendReceiveMode.Unicast)
                {
                    // Same per-slot pattern as the unicast send loop, applied to the receive
                    // fields.
                    for (int x = 1; x < 5; x++)
                    {
                        Receive_From_Enabled_ToStream(parser, networkData, x);
                    }
                }
                else if (networkData.Receive_from_mode == UDPSendReceiveMode.UnicastRange)
                {
                    // Same per-slot pattern as the range send loop, applied to the receive range
                    // fields.
                    for (int x = 1; x < 5; x++)
                    {
                        Receive_From_Range_Enabled_ToStream(parser, networkData, x);
                    }
                }
            }
            parser.SetValue("");
            // Rewinding lets the caller hand the same stream straight to a reader without seeking
            // first. This happens only on the non-null path.
            serializationStream.Position = 0;
        }
        #region Stream Serialization Helper methods

        /// <summary>
        /// Writes range slot optionNumber of the receive list. A first switch reads the slot's
        /// enable flag, and only when it is True does a second switch pick that slot's low address,
        /// high address and range port. Keys are the ConfigurationRequest base names with an
        /// underscore and the slot number appended, so slot 2 writes three keys ending in _2. A
        /// number outside 1 to 4 matches no case, leaves the flag at False and writes nothing.
        /// </summary>
        static void Receive_From_Range_Enabled_ToStream(INIParser parser, SocketSettings networkData, int optionNumber)
        {
            // Starting at False ensures that an unmatched optionNumber cannot cause a write.
            OptionEnableState receive_from_range_enabled = OptionEnableState.False;
            switch (optionNumber)
            {
                case 1: receive_from_range_enabled = networkData.Receive_from_range_enabled_1; break;
                case 2: receive_from_range_enabled = networkData.Receive_from_range_enabled_2; break;
                case 3: receive_from_range_enabled = networkData.Receive_from_range_enabled_3; break;
                case 4: receive_from_range_enabled = networkData.Receive_from_range_enabled_4; break;
            }

            if (receive_from_range_enabled == OptionEnableState.True)
            {
                string address_low = null;
                string address_high = null;
                string range_port = null;
                switch (optionNumber)
                {
                    case 1:
                        address_low = networkData.Receive_from_address_low_1;
                        address_high = networkData.Receive_from_address_high_1;
                        // The port is turned into text with ToString, so a stored 5000 is written
                        // as the text 5000; the address strings are written as stored.
                        range_port = networkData.Receive_from_range_port_1.ToString();
                        break;
                    case 2:
                        address_low = networkData.Receive_from_address_low_2;
                        address_high = networkData.Receive_from_address_high_2;
                        range_port = networkData.Receive_from_range_port_2.ToString();
                        break;
                    case 3:
                        address_low = networkData.Receive_from_address_low_3;
                        address_high = networkData.Receive_from_address_high_3;
                        range_port = networkData.Receive_from_range_port_3.ToString();
                        break;
                    case 4:
                        address_low = networkData.Receive_from_address_low_4;
                        address_high = networkData.Receive_from_address_high_4;
                        range_port = networkData.Receive_from_range_port_4.ToString();
                        break;
                }
                // For optionNumber 4, string.Format produces the low-address base name followed by
                // _4, and the high address and port keys get the same suffix.
                parser.SetValue(string.Format("{0}_{1}", ConfigurationRequest.receive_from_address_low, optionNumber), address_low);
                parser.SetValue(string.Format("{0}_{1}", ConfigurationRequest.receive_from_address_high, optionNumber), address_high);
                parser.SetValue(string.Format("{0}_{1}", ConfigurationRequest.receive_from_range_port, optionNumber), range_port);
            }
        }

        /// <summary>
        /// Writes unicast slot optionNumber of the receive list as an address key and a port key,
        /// both suffixed with the slot number. Nothing is written when the slot's flag is not True
        /// or when the number is outside 1 to 4.
        /// </summary>
        static void Receive_From_Enabled_ToStream(INIParser parser, SocketSettings networkData, int optionNumber)
        {
            OptionEnableState receive_from_enabled = OptionEnableState.False;
            switch (optionNumber)
            {
                case 1: receive_from_enabled = networkData.Receive_from_enabled_1; break;
                case 2: receive_from_enabled = networkData.Receive_from_enabled_2; break;
                case 3: receive_from_enabled = networkData.Receive_from_enabled_3; break;
                case 4: receive_from_enabled = networkData.Receive_from_enabled_4; break;
            }

            // The flag is checked before the values are gathered, so a disabled slot's address and
            // port are never read here.
            if (receive_from_enabled == OptionEnableState.True)
            {
                string address = null;
                string port = null;
                switch (optionNumber)
                {
                    case 1:
                        address = networkData.Receive_from_address_1;
                        port =networkData.Receive_from_port_1.ToString();
                        break;
                    case 2:
                        address = networkData.Receive_from_address_2;
                        port =  networkData.Receive_from_port_2.ToString();
                        break;
                    case 3:
                        address = networkData.Receive_from_address_3;
                        port = networkData.Receive_from_port_3.ToString();
                        break;
                    case 4:
                        address = networkData.Receive_from_address_4;
                        port = networkData.Receive_from_port_4.ToString();
                        break;
                }
                // With optionNumber 1, this writes the receive_from_address and receive_from_port
                // base names each followed by _1.
                parser.SetValue(string.Format("{0}_{1}", ConfigurationRequest.receive_from_address, optionNumber), address);
                parser.SetValue(string.Format("{0}_{1}", ConfigurationRequest.receive_from_port, optionNumber), port);
            }

        }

        /// <summary>
        /// Writes range slot optionNumber of the send list. It works the same way as the receive
        /// range helper: flag first, then the low address, high address and range port under keys
        /// suffixed with the slot number. A slot number outside 1 to 4 writes nothing.
        /// </summary>
        static void Send_To_Range_Enabled_ToStream(INIParser parser, SocketSettings networkData, int optionNumber)
        {
            OptionEnableState send_to_range_enabled = OptionEnableState.False;
            switch (optionNumber)
            {
                case 1: send_to_range_enabled = networkData.Send_to_range_enabled_1; break;
                case 2: send_to_range_enabled = networkData.Send_to_range_enabled_2; break;
                case 3: send_to_range_enabled = networkData.Send_to_range_enabled_3; break;
                case 4: send_to_range_enabled = networkData.Send_to_range_enabled_4; break;
            }

            // Only a True flag leads to output; an unmatched slot number keeps the False starting
            // value.
            if (send_to_range_enabled == OptionEnableState.True)
            {
                string address_low = null;
                string address_high = null;
                string range_port = null;
                switch (optionNumber)
                {
                    case 1:
                        address_low = networkData.Send_to_address_low_1;
                        address_high = networkData.Send_to_address_high_1;
                        range_port = networkData.Send_to_range_port_1.ToString();
                        break;
                    case 2:
                        address_low = networkData.Send_to_address_low_2;
                        address_high = networkData.Send_to_address_high_2;
                        range_port = networkData.Send_to_range_port_2.ToString();
                        break;
                    case 3:
                        address_low = networkData.Send_to_address_low_3;
                        address_high = networkData.Send_to_address_high_3;
                        range_port = networkData.Send_to_range_port_3.ToString();
                        break;
                    case 4:
                        address_low = networkData.Send_to_address_low_4;
                        address_high = networkData.Send_to_address_high_4;
                        range_port = networkData.Send_to_range_port_4.ToString();
                        break;
                }
                // The three keys go out in the order low, high, range port, each with _ and the
                // slot number appended.
                parser.SetValue(string.Format("{0}_{1}", ConfigurationRequest.send_to_address_low, optionNumber), address_low);
                parser.SetValue(string.Format("{0}_{1}", ConfigurationRequest.send_to_address_high, optionNumber), address_high);
                parser.SetValue(string.Format("{0}_{1}", ConfigurationRequest.send_to_range_port, optionNumber), range_port);
            }
        }

        /// <summary>
        /// Writes unicast slot optionNumber of the send list as an address key and a port key, both
        /// suffixed with the slot number. Disabled or out-of-range slots produce no output.
        /// </summary>
        static void Send_To_Enabled_ToStream(INIParser parser, SocketSettings networkData, int optionNumber)
        {
            OptionEnableState send_to_enabled = OptionEnableState.False;
            switch (optionNumber)
            {
                case 1: send_to_enabled = networkData.Send_to_enabled_1; break;
                case 2: send_to_enabled = networkData.Send_to_enabled_2; break;
                case 3: send_to_enabled = networkData.Send_to_enabled_3; break;
                case 4: send_to_enabled = networkData.Send_to_enabled_4; break;
            }

            // The second switch runs only for an enabled slot, so address and port stay null for
            // disabled ones but are never used.
            if (send_to_enabled == OptionEnableState.True)
            {
                string address = null;
                string port = null;
                switch (optionNumber)
                {
                    case 1:
                        address = networkData.Send_to_address_1;
                        port = networkData.Send_to_port_1.ToString();
                        break;
                    case 2:
                        address = networkData.Send_to_address_2;
                        port = networkData.Send_to_port_2.ToString();
                        break;
                    case 3:
                        address = networkData.Send_to_address_3;
                        port = networkData.Send_to_port_3.ToString();
                        break;
                    case 4:
                        address = networkData.Send_to_address_4;
                        port = networkData.Send_to_port_4.ToString();
                        break;
                }
                // The slot keys reuse the send_to_port base name that broadcast mode writes
                // without a suffix; the _n suffix keeps them distinct.
                parser.SetValue(string.Format("{0}_{1}", ConfigurationRequest.send_to_address, optionNumber), address);
                parser.SetValue(string.Format("{0}_{1}", ConfigurationRequest.send_to_port, optionNumber), port);
            }
        }

        /// <summary>
        /// Writes filter slot optionNumber as a single address key suffixed with the slot number,
        /// with no port. It writes nothing when the flag is not True or the number is outside 1 to
        /// 4.
        /// </summary>
        static void Connection_filter_enabled_ToStream(INIParser parser, SocketSettings networkData, int optionNumber)
        {
            OptionEnableState connection_filter_enabled = OptionEnableState.False;
            switch (optionNumber)
            {
                case 1: connection_filter_enabled = networkData.Connection_filter_enabled_1; break;
                case 2: connection_filter_enabled = networkData.Connection_filter_enabled_2; break;
                case 3: connection_filter_enabled = networkData.Connection_filter_enabled_3; break;
                case 4: connection_filter_enabled = networkData.Connection_filter_enabled_4; break;
            }

            // Only the address is chosen in the second switch, since filter slots store no port.
            if (connection_filter_enabled == OptionEnableState.True)
            {
                string address = null;
                switch (optionNumber)
                {
                    case 1: address = networkData.Connection_filter_address_1; break;
                    case 2: address = networkData.Connection_filter_address_2; break;
                    case 3: address = networkData.Connection_filter_address_3; break;
                    case 4: address = networkData.Connection_filter_address_4; break;
                }
                parser.SetValue(string.Format("{0}_{1}", ConfigurationRequest.connection_filter_address, optionNumber), address);
            }
        }

        /// <summary>
        /// Writes range filter slot optionNumber as a low and a high address key, each suffixed
        /// with the slot number. It writes nothing when the flag is not True or the number is
        /// outside 1 to 4.
        /// </summary>
        static void Connection_filter_range_enabled_ToStream(INIParser parser, SocketSettings networkData, int optionNumber)
        {
            OptionEnableState connection_filter_range_enabled = OptionEnableState.False;
            switch (optionNumber)
            {
                case 1: connection_filter_range_enabled = networkData.Connection_filter_range_enabled_1; break;
                case 2: connection_filter_range_enabled = networkData.Connection_filter_range_enabled_2; break;
                case 3: connection_filter_range_enabled = networkData.Connection_filter_range_enabled_3; break;
                case 4: connection_filter_range_enabled = networkData.Connection_filter_range_enabled_4; break;
            }

            if (connection_filter_range_enabled == OptionEnableState.True)
            {
                string address_low = null;
                string address_high = null;
                switch (optionNumber)
                {
                    case 1:
                        address_low = networkData.Connection_filter_address_low_1;
                        address_high = networkData.Connection_filter_address_high_1;
                        break;
                    case 2:
                        address_low = networkData.Connection_filter_address_low_2;
                        address_high = networkData.Connection_filter_address_high_2;
                        break;
                    case 3:
                        address_low = networkData.Connection_filter_address_low_3;
                        address_high = networkData.Connection_filter_address_high_3;
                        break;
                    case 4:
                        address_low = networkData.Connection_filter_address_low_4;
                        address_high = networkData.Connection_filter_address_high_4;
                        break;
                }
                // The low and high keys share the slot suffix, so slot 3 writes both with _3
                // appended.
                parser.SetValue(string.Format("{0}_{1}", ConfigurationRequest.connection_filter_address_low, optionNumber), address_low);
                parser.SetValue(string.Format("{0}_{1}", ConfigurationRequest.connection_filter_address_high, optionNumber), address_high);
            }

        }
        #endregion
        #region Stream Deserialization Helper methods
        /// <summary>
        /// Fills socketSettings from the socket section for portNumber in socketDataStream. It
        /// reads the protocol first and then only the keys that the protocol and mode values
        /// select, following the same branches as ToStream. The object is updated in place, and
        /// every field outside the chosen branch keeps its previous value, so passing a fresh or
        /// reset instance avoids carrying over old settings. For each numbered slot, the enable
        /// flag comes from IsParamaterEnabled on the slot's key list.
        /// </summary>
        public static void FromStream(SocketSettings socketSettings, int portNumber, System.IO.Stream socketDataStream)
        {

            // This must produce the same string that ToStream passed to the parser for the same
            // portNumber, or no key in the section will be found.
            string section = string.Format(ConfigurationRequest.socketSectionNameTemplate, portNumber);
            
            // One list is reused for every slot check and cleared before each. Without the Clear
            // calls, keys from earlier slots would stay in the list, so slot 2's check would also
            // include slot 1's keys.
            List<string> paramaterset = new List<string>();
            // A new parser is created over the stream for this call; FromStream itself never
            // changes the stream's Position.
            INIParser parser = new INIParser(socketDataStream);

            // Get the settings that are always there
            socketSettings.Network_protocol = (Protocol)Common.GetEnumByDescription(typeof(Protocol),
                                                                                                        parser.GetStringValue(section, ConfigurationRequest.network_protocol));
            // ---------------------------- Network Parameters ---------------------------
            if (socketSettings.Network_protocol == Protocol.TCP || socketSettings.Network_protocol == Protocol.PAIRED)
            {
                // Tcp_mode decides what is read next. A value that is neither Client nor Server
                // reads nothing further and leaves the connect, listen and filter fields
                // unchanged.
                socketSettings.Tcp_mode = (TcpConnectionMode)Common.GetEnumByDescription(typeof(TcpConnectionMode), parser.GetStringValue(section, ConfigurationRequest.tcp_mode));

                if (socketSettings.Tcp_mode == TcpConnectionMode.Client)
                {
                    socketSettings.Connect_to_address = parser.GetStringValue(section, ConfigurationRequest.connect_to_address);
                    // Ports are read with GetuShortValue so each value comes back in the field's
                    // UInt16 type.
                    socketSettings.Connect_to_port = parser.GetuShortValue(section, ConfigurationRequest.connect_to_port);
                    socketSettings.Connect_on = (ConnectOn)Common.GetEnumByDescription(typeof(ConnectOn), parser.GetStringValue(section, ConfigurationRequest.connect_on));
                }
                else if (socketSettings.Tcp_mode == TcpConnectionMode.Server)
                {
                    socketSettings.Listen_on_port = parser.GetuShortValue(section, ConfigurationRequest.listen_on_port);
                    // Maximum_clients is read with GetByteValue to match its Byte field.
                    socketSettings.Maximum_clients = parser.GetByteValue(section, ConfigurationRequest.maximum_clients);
                    socketSettings.Connection_filter_mode = (ConnectionFilterMode)Common.GetEnumByDescription(typeof(ConnectionFilterMode), parser.GetStringValue(section, ConfigurationRequest.connection_filter_mode));

                    // None skips every filter key, so the filter enable flags keep their old
                    // values rather than being set to False.
                    if (socketSettings.Connection_filter_mode != ConnectionFilterMode.None)
                    {
                        // -------- Connection_filter_enabled
                        if (socketSettings.Connection_filter_mode == ConnectionFilterMode.IPAddress)
                        {
                            // -------- Connection_filter_enabled_1 
                            paramaterset.Clear();
                            // A single-address filter slot is judged on its address key alone.
                            // When IsParamaterEnabled returns false, only the flag is set False,
                            // and Connection_filter_address_1 keeps its previous value.
                            paramaterset.Add(ConfigurationRequest.connection_filter_address_1);
                            if (parser.IsParamaterEnabled(section, paramaterset))
                            {
                                socketSettings.Connection_filter_enabled_1 = OptionEnableState.True;
                                socketSettings.Connection_filter_address_1 = parser.GetStringValue(section, ConfigurationRequest.connection_filter_address_1);
                            }
                            else
                                socketSettings.Connection_filter_enabled_1 = OptionEnableState.False;

                            // -------- Connection_filter_enabled_2 
                            paramaterset.Clear();
                            // Slots 2 to 4 repeat the slot 1 pattern; only the key constants and
                            // target fields change.
                            paramaterset.Add(ConfigurationRequest.connection_filter_address_2);
                            if (parser.IsParamaterEnabled(section, paramaterset))
                            {
                                socketSettings.Connection_filter_enabled_2 = OptionEnableState.True;
                                socketSettings.Connection_filter_address_2 = parser.GetStringValue(section, ConfigurationRequest.connection_filter_address_2);
                            }
                            else
                                socketSettings.Connection_filter_enabled_2 = OptionEnableState.False; ;

                            // -------- Connection_filter_enabled_3 
                            paramaterset.Clear();
                            paramaterset.Add(ConfigurationRequest.connection_filter_address_3);
                            if (parser.IsParamaterEnabled(section, paramaterset))
                            {
                                socketSettings.Connection_filter_enabled_3 = OptionEnableState.True;
                                socketSettings.Connection_filter_address_3 = parser.GetStringValue(section, ConfigurationRequest.connection_filter_address_3);
                            }
                            else
                                socketSettings.Connection_filter_enabled_3 = OptionEnableState.False;

                            // -------- Connection_filter_enabled_4 
                            paramaterset.Clear();
                            paramaterset.Add(ConfigurationRequest.connection_filter_address_4);
                            if (parser.IsParamaterEnabled(section, paramaterset))
                            {
                                socketSettings.Connection_filter_enabled_4 = OptionEnableState.True;
                                socketSettings.Connection_filter_address_4 = parser.GetStringValue(section, ConfigurationRequest.connection_filter_address_4);
                            }
                            else
                                socketSettings.Connection_filter_enabled_4 = OptionEnableState.False;
                        }
                        // -------- Connection_filter_range_enabled
                        else if (socketSettings.Connection_filter_mode == ConnectionFilterMode.IPAddressRange)
                        {
                            // -------- Connection_filter_range_enabled_1 
                            paramaterset.Clear();
                            // A range filter slot passes both its low and its high key to
                            // IsParamaterEnabled in one call, and both addresses are read only
                            // when that call returns true.
                            paramaterset.Add(ConfigurationRequest.connection_filter_address_low_1);
                            paramaterset.Add(ConfigurationRequest.connection_filter_address_high_1);
                            if (parser.IsParamaterEnabled(section, paramaterset))
                            {
                                socketSettings.Connection_filter_range_enabled_1 = OptionEnableState.True;
                                socketSettings.Connection_filter_address_low_1 = parser.GetStringValue(section, ConfigurationRequest.connection_filter_address_low_1);
                                socketSettings.Connection_filter_address_high_1 = parser.GetStringValue(section, ConfigurationRequest.connection_filter_address_high_1);
                            }
                            else
                                socketSettings.Connection_filter_range_enabled_1 = OptionEnableState.False;

                            // -------- Connection_filter_range_enabled_2 
                            paramaterset.Clear();
                            // Each slot clears and refills the list, so this check sees only the
                            // slot 2 keys.
                            paramaterset.Add(ConfigurationRequest.connection_filter_address_low_2);
                            paramaterset.Add(ConfigurationRequest.connection_filter_address_high_2);
                            if (parser.IsParamaterEnabled(section, paramaterset))
                            {
                                socketSettings.Connection_filter_range_enabled_2 = OptionEnableState.True;
                                socketSettings.Connection_filter_address_low_2 = parser.GetStringValue(section, ConfigurationRequest.connection_filter_address_low_2);
                                socketSettings.Connection_filter_address_high_2 = parser.GetStringValue(section, ConfigurationRequest.connection_filter_address_high_2);
                            }
                            else
                                socketSettings.Connection_filter_range_enabled_2 = OptionEnableState.False;

                            // -------- Connection_filter_range_enabled_3 
                            paramaterset.Clear();
                            paramaterset.Add(ConfigurationRequest.connection_filter_address_low_3);
                            paramaterset.Add(ConfigurationRequest.connection_filter_address_high_3);
                            if (parser.IsParamaterEnabled(section, paramaterset))
                            {
                                socketSettings.Connection_filter_range_enabled_3 = OptionEnableState.True;
                                socketSettings.Connection_filter_address_low_3 = parser.GetStringValue(section, ConfigurationRequest.connection_filter_address_low_3);
                                socketSettings.Connection_filter_address_high_3 = parser.GetStringValue(section, ConfigurationRequest.connection_filter_address_high_3);
                            }
                            else
                                socketSettings.Connection_filter_range_enabled_3 = OptionEnableState.False;

                            // -------- Connection_filter_range_enabled_4 
                            paramaterset.Clear();
                            paramaterset.Add(ConfigurationRequest.connection_filter_address_low_4);
                            paramaterset.Add(ConfigurationRequest.connection_filter_address_high_4);
                            if (parser.IsParamaterEnabled(section, paramaterset))
                            {
                                socketSettings.Connection_filter_range_enabled_4 = OptionEnableState.True;
                                socketSettings.Connection_filter_address_low_4 = parser.GetStringValue(section, ConfigurationRequest.connection_filter_address_low_4);
                                socketSettings.Connection_filter_address_high_4 = parser.GetStringValue(section, ConfigurationRequest.connection_filter_address_high_4);
                            }
                            else
                                socketSettings.Connection_filter_range_enabled_4 = OptionEnableState.False;
                        }
                    }
                }
            }
            else if (socketSettings.Network_protocol == Protocol.UDP)
            {
                // -------- Send_to_mode
                socketSettings.Send_to_mode = (UDPSendReceiveMode)Common.GetEnumByDescription(typeof(UDPSendReceiveMode), parser.GetStringValue(section, ConfigurationRequest.send_to_mode));
                // The switch follows the same branches as ToStream. Nobody, or any other value
                // without a case, reads no send port or slots.
                switch (socketSettings.Send_to_mode)
                {
                    // Broadcast reads only Send_to_port; the unicast and range slot fields are
                    // left untouched.
                    case UDPSendReceiveMode.Broadcast: socketSettings.Send_to_port = parser.GetuShortValue(section, ConfigurationRequest.send_to_port); break;
                    case UDPSendReceiveMode.Unicast:
                        // -------- Send_to_enabled_1 
                        paramaterset.Clear();
                        // A unicast send slot needs its address key and its port key to pass
                        // IsParamaterEnabled together.
                        paramaterset.Add(ConfigurationRequest.send_to_address_1);
                        paramaterset.Add(ConfigurationRequest.send_to_port_1);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Send_to_enabled_1 = OptionEnableState.True;
                            socketSettings.Send_to_address_1 = parser.GetStringValue(section, ConfigurationRequest.send_to_address_1);
                            // The slot port is read as UInt16, matching how ToStream wrote it with
                            // ToString.
                            socketSettings.Send_to_port_1 = parser.GetuShortValue(section, ConfigurationRequest.send_to_port_1);
                        }
                        else
                            socketSettings.Send_to_enabled_1 = OptionEnableState.False;

                        // -------- Send_to_enabled_2 
                        paramaterset.Clear();
                        // Slot 2 repeats the check with its own address and port keys after
                        // clearing slot 1's keys from the list.
                        paramaterset.Add(ConfigurationRequest.send_to_address_2);
                        paramaterset.Add(ConfigurationRequest.send_to_port_2);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Send_to_enabled_2 = OptionEnableState.True;
                            socketSettings.Send_to_address_2 = parser.GetStringValue(section, ConfigurationRequest.send_to_address_2);
                            socketSettings.Send_to_port_2 = parser.GetuShortValue(section, ConfigurationRequest.send_to_port_2);
                        }
                        else
                            socketSettings.Send_to_enabled_2 = OptionEnableState.False;

                        // -------- Send_to_enabled_3 
                        paramaterset.Clear();
                        paramaterset.Add(ConfigurationRequest.send_to_address_3);
                        paramaterset.Add(ConfigurationRequest.send_to_port_3);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Send_to_enabled_3 = OptionEnableState.True;
                            socketSettings.Send_to_address_3 = parser.GetStringValue(section, ConfigurationRequest.send_to_address_3);
                            socketSettings.Send_to_port_3 = parser.GetuShortValue(section, ConfigurationRequest.send_to_port_3);
                        }
                        else
                            socketSettings.Send_to_enabled_3 = OptionEnableState.False;

                        // -------- Send_to_enabled_4 
                        paramaterset.Clear();
                        paramaterset.Add(ConfigurationRequest.send_to_address_4);
                        paramaterset.Add(ConfigurationRequest.send_to_port_4);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Send_to_enabled_4 = OptionEnableState.True;
                            socketSettings.Send_to_address_4 = parser.GetStringValue(section, ConfigurationRequest.send_to_address_4);
                            socketSettings.Send_to_port_4 = parser.GetuShortValue(section, ConfigurationRequest.send_to_port_4);
                        }
                        else
                            socketSettings.Send_to_enabled_4 = OptionEnableState.False;
                        // The break keeps the Unicast case from running into the range slot checks
                        // below.
                        break;
                    case UDPSendReceiveMode.UnicastRange:
                        // -------- Send_to_range_enabled_1 
                        paramaterset.Clear();
                        // A range send slot lists three keys, low, high and port; all three are
                        // checked in one call and then read together.
                        paramaterset.Add(ConfigurationRequest.send_to_address_low_1);
                        paramaterset.Add(ConfigurationRequest.send_to_address_high_1);
                        paramaterset.Add(ConfigurationRequest.send_to_range_port_1);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Send_to_range_enabled_1 = OptionEnableState.True;
                            socketSettings.Send_to_address_low_1 = parser.GetStringValue(section, ConfigurationRequest.send_to_address_low_1);
                            socketSettings.Send_to_address_high_1 = parser.GetStringValue(section, ConfigurationRequest.send_to_address_high_1);
                            socketSettings.Send_to_range_port_1 = parser.GetuShortValue(section, ConfigurationRequest.send_to_range_port_1);
                        }
                        else
                            socketSettings.Send_to_range_enabled_1 = OptionEnableState.False;

                        // -------- Send_to_range_enabled_2 
                        paramaterset.Clear();
                        // The same three-key check for slot 2, with slot 1's keys cleared from the
                        // list first.
                        paramaterset.Add(ConfigurationRequest.send_to_address_low_2);
                        paramaterset.Add(ConfigurationRequest.send_to_address_high_2);
                        paramaterset.Add(ConfigurationRequest.send_to_range_port_2);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Send_to_range_enabled_2 = OptionEnableState.True;
                            socketSettings.Send_to_address_low_2 = parser.GetStringValue(section, ConfigurationRequest.send_to_address_low_2);
                            socketSettings.Send_to_address_high_2 = parser.GetStringValue(section, ConfigurationRequest.send_to_address_high_2);
                            socketSettings.Send_to_range_port_2 = parser.GetuShortValue(section, ConfigurationRequest.send_to_range_port_2);
                        }
                        else
                            socketSettings.Send_to_range_enabled_2 = OptionEnableState.False;

                        // -------- Send_to_range_enabled_3 
                        paramaterset.Clear();
                        paramaterset.Add(ConfigurationRequest.send_to_address_low_3);
                        paramaterset.Add(ConfigurationRequest.send_to_address_high_3);
                        paramaterset.Add(ConfigurationRequest.send_to_range_port_3);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Send_to_range_enabled_3 = OptionEnableState.True;
                            socketSettings.Send_to_address_low_3 = parser.GetStringValue(section, ConfigurationRequest.send_to_address_low_3);
                            socketSettings.Send_to_address_high_3 = parser.GetStringValue(section, ConfigurationRequest.send_to_address_high_3);
                            socketSettings.Send_to_range_port_3 = parser.GetuShortValue(section, ConfigurationRequest.send_to_range_port_3);
                        }
                        else
                            socketSettings.Send_to_range_enabled_3 = OptionEnableState.False;

                        // -------- Send_to_range_enabled_4 
                        paramaterset.Clear();
                        paramaterset.Add(ConfigurationRequest.send_to_address_low_4);
                        paramaterset.Add(ConfigurationRequest.send_to_address_high_4);
                        paramaterset.Add(ConfigurationRequest.send_to_range_port_4);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Send_to_range_enabled_4 = OptionEnableState.True;
                            socketSettings.Send_to_address_low_4 = parser.GetStringValue(section, ConfigurationRequest.send_to_address_low_4);
                            socketSettings.Send_to_address_high_4 = parser.GetStringValue(section, ConfigurationRequest.send_to_address_high_4);
                            socketSettings.Send_to_range_port_4 = parser.GetuShortValue(section, ConfigurationRequest.send_to_range_port_4);
                        }
                        else
                            socketSettings.Send_to_range_enabled_4 = OptionEnableState.False;
                        // After this case, control goes on to the receive side, which is read
                        // whatever the send mode was.
                        break;
                }

                // -------- Receive_from_mode
                socketSettings.Receive_from_mode = (UDPSendReceiveMode)Common.GetEnumByDescription(typeof(UDPSendReceiveMode), parser.GetStringValue(section, ConfigurationRequest.receive_from_mode));
                // Like the send switch, this has no case for Nobody or other values, so those read
                // no receive ports or slots.
                switch (socketSettings.Receive_from_mode)
                {
                    // Broadcast receive reads the unsuffixed Receive_from_port and leaves the
                    // receive slot fields as they were.
                    case UDPSendReceiveMode.Broadcast: socketSettings.Receive_from_port = parser.GetuShortValue(section, ConfigurationRequest.receive_from_port); break;
                    case UDPSendReceiveMode.Unicast:
                        // -------- Receive_from_enabled_1 
                        paramaterset.Clear();
                        // A unicast receive slot is enabled only when its address and port keys
                        // both pass the check.
                        paramaterset.Add(ConfigurationRequest.receive_from_address_1);
                        paramaterset.Add(ConfigurationRequest.receive_from_port_1);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Receive_from_enabled_1 = OptionEnableState.True;
                            socketSettings.Receive_from_address_1 = parser.GetStringValue(section, ConfigurationRequest.receive_from_address_1);
                            socketSettings.Receive_from_port_1 = parser.GetuShortValue(section, ConfigurationRequest.receive_from_port_1);
                        }
                        else
                            socketSettings.Receive_from_enabled_1 = OptionEnableState.False;

                        // -------- Receive_from_enabled_2 
                        paramaterset.Clear();
                        // Slot 2 follows the slot 1 steps with its own keys and fields.
                        paramaterset.Add(ConfigurationRequest.receive_from_address_2);
                        paramaterset.Add(ConfigurationRequest.receive_from_port_2);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Receive_from_enabled_2 = OptionEnableState.True;
                            socketSettings.Receive_from_address_2 = parser.GetStringValue(section, ConfigurationRequest.receive_from_address_2);
                            socketSettings.Receive_from_port_2 = parser.GetuShortValue(section, ConfigurationRequest.receive_from_port_2);
                        }
                        else
                            socketSettings.Receive_from_enabled_2 = OptionEnableState.False;

                        // -------- Receive_from_enabled_3 
                        paramaterset.Clear();
                        paramaterset.Add(ConfigurationRequest.receive_from_address_3);
                        paramaterset.Add(ConfigurationRequest.receive_from_port_3);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Receive_from_enabled_3 = OptionEnableState.True;
                            socketSettings.Receive_from_address_3 = parser.GetStringValue(section, ConfigurationRequest.receive_from_address_3);
                            socketSettings.Receive_from_port_3 = parser.GetuShortValue(section, ConfigurationRequest.receive_from_port_3);
                        }
                        else
                            socketSettings.Receive_from_enabled_3 = OptionEnableState.False;

                        // -------- Receive_from_enabled_4
                        paramaterset.Clear();
                        paramaterset.Add(ConfigurationRequest.receive_from_address_4);
                        paramaterset.Add(ConfigurationRequest.receive_from_port_4);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Receive_from_enabled_4 = OptionEnableState.True;
                            socketSettings.Receive_from_address_4 = parser.GetStringValue(section, ConfigurationRequest.receive_from_address_4);
                            socketSettings.Receive_from_port_4 = parser.GetuShortValue(section, ConfigurationRequest.receive_from_port_4);
                        }
                        else
                            socketSettings.Receive_from_enabled_4 = OptionEnableState.False;
                        // The break ends the Unicast case, so the receive range flags stay as they
                        // were.
                        break;
                    case UDPSendReceiveMode.UnicastRange:
                        // -------- Receive_from_range_enabled_1
                        paramaterset.Clear();
                        // A receive range slot is checked on its low, high and port keys together
                        // before any of them is read.
                        paramaterset.Add(ConfigurationRequest.receive_from_address_low_1);
                        paramaterset.Add(ConfigurationRequest.receive_from_address_high_1);
                        paramaterset.Add(ConfigurationRequest.receive_from_range_port_1);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Receive_from_range_enabled_1 = OptionEnableState.True;
                            socketSettings.Receive_from_address_low_1 = parser.GetStringValue(section, ConfigurationRequest.receive_from_address_low_1);
                            socketSettings.Receive_from_address_high_1 = parser.GetStringValue(section, ConfigurationRequest.receive_from_address_high_1);
                            socketSettings.Receive_from_range_port_1 = parser.GetuShortValue(section, ConfigurationRequest.receive_from_range_port_1);
                        }
                        else
                            socketSettings.Receive_from_range_enabled_1 = OptionEnableState.False;

                        // -------- Receive_from_range_enabled_2
                        paramaterset.Clear();
                        // Slots 2 to 4 repeat the range check, each after clearing the previous
                        // slot's keys.
                        paramaterset.Add(ConfigurationRequest.receive_from_address_low_2);
                        paramaterset.Add(ConfigurationRequest.receive_from_address_high_2);
                        paramaterset.Add(ConfigurationRequest.receive_from_range_port_2);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Receive_from_range_enabled_2 = OptionEnableState.True;
                            socketSettings.Receive_from_address_low_2 = parser.GetStringValue(section, ConfigurationRequest.receive_from_address_low_2);
                            socketSettings.Receive_from_address_high_2 = parser.GetStringValue(section, ConfigurationRequest.receive_from_address_high_2);
                            socketSettings.Receive_from_range_port_2 = parser.GetuShortValue(section, ConfigurationRequest.receive_from_range_port_2);
                        }
                        else
                            socketSettings.Receive_from_range_enabled_2 = OptionEnableState.False;

                        // -------- Receive_from_range_enabled_3
                        paramaterset.Clear();
                        paramaterset.Add(ConfigurationRequest.receive_from_address_low_3);
                        paramaterset.Add(ConfigurationRequest.receive_from_address_high_3);
                        paramaterset.Add(ConfigurationRequest.receive_from_range_port_3);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Receive_from_range_enabled_3 = OptionEnableState.True;
                            socketSettings.Receive_from_address_low_3 = parser.GetStringValue(section, ConfigurationRequest.receive_from_address_low_3);
                            socketSettings.Receive_from_address_high_3 = parser.GetStringValue(section, ConfigurationRequest.receive_from_address_high_3);
                            socketSettings.Receive_from_range_port_3 = parser.GetuShortValue(section, ConfigurationRequest.receive_from_range_port_3);
                        }
                        else
                            socketSettings.Receive_from_range_enabled_3 = OptionEnableState.False;

                        // -------- Receive_from_range_enabled_4
                        paramaterset.Clear();
                        paramaterset.Add(ConfigurationRequest.receive_from_address_low_4);
                        paramaterset.Add(ConfigurationRequest.receive_from_address_high_4);
                        paramaterset.Add(ConfigurationRequest.receive_from_range_port_4);
                        if (parser.IsParamaterEnabled(section, paramaterset))
                        {
                            socketSettings.Receive_from_range_enabled_4 = OptionEnableState.True;
                            socketSettings.Receive_from_address_low_4 = parser.GetStringValue(section, ConfigurationRequest.receive_from_address_low_4);
                            socketSettings.Receive_from_address_high_4 = parser.GetStringValue(section, ConfigurationRequest.receive_from_address_high_4);
                            socketSettings.Receive_from_range_port_4 = parser.GetuShortValue(section, ConfigurationRequest.receive_from_range_port_4);
                        }
                        else
                            socketSettings.Receive_from_range_enabled_4 = OptionEnableState.False;
                        // This is the last case; in it, only the receive range fields change,
                        // while the unicast receive fields keep their values.
                        break;
                }
            }
        }
        #endregion
    }
}
