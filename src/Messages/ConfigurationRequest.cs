/*
 * Models a complete device configuration and converts it to and from INI text. PortSettings
 * bundles the serial, socket and advanced settings of one port. ConfigurationRequest holds the
 * general settings, the network settings and an ordered list of PortSettings, together with the
 * section and key names the per-part serializers share. ToStream writes general, then network,
 * then each port's three sections, using the port's list position plus one as its number.
 * FromStream reads general and network, asks INIParser for the port numbers present, sorts them
 * and rebuilds the list from fresh PortSettings.
 */
using System.Collections.Generic;
using System.IO;

namespace SerialServerManager.Messages
{
    /// <summary>
    /// The settings of one device port: serial line, network socket and advanced options.
    /// </summary>
    public class PortSettings
    {
        /// <summary>
        /// Each PortSettings creates its own three parts, so a new port starts from their defaults,
        /// such as an AdvancedSettings with every option disabled.
        /// </summary>
        public SerialSettings SerialSettings = new SerialSettings();
        public SocketSettings SocketSettings = new SocketSettings();
        public AdvancedSettings AdvancedSettings = new AdvancedSettings();
    }

    /// <summary>
    /// A whole device configuration as INI text: [General], [Network] and, for each port n, the
    /// sections Port{n}_Serial, Port{n}_Socket and Port{n}_Advanced. Every key is named as its
    /// constant here, and the configuration pages name their inputs the same way.
    /// </summary>
    public class ConfigurationRequest
    {
        #region Sections

        public const string generalSectionName = "General";
        public const string networkSectionName = "Network";
        /// <summary>
        /// Formatted with a port number: string.Format with 2 gives Port2_Serial, and the socket
        /// and advanced templates work the same way.
        /// </summary>
        public const string serialSectionNameTemplate = "Port{0}_Serial";
        public const string socketSectionNameTemplate = "Port{0}_Socket";
        public const string advancedSectionNameTemplate = "Port{0}_Advanced";

        #endregion

        #region General keys

        public const string server_name = "server_name";
        public const string password = "password";
        public const string optPassword = "optPassword";
        public const string change_password = "change_password";
        public const string confirm_password = "confirm_password";

        #endregion

        #region Network keys

        public const string network_mode = "network_mode";
        public const string ip_address = "ip_address";
        public const string subnet_mask = "subnet_mask";
        public const string default_gateway = "default_gateway";

        #endregion

        #region Serial keys

        public const string port_description = "port_description";
        public const string serial_mode = "serial_mode";
        public const string baudrate = "baudrate";
        public const string databits = "databits";
        public const string stopbits = "stopbits";
        public const string parity = "parity";
        public const string flow_control = "flow_control";

        #endregion

        #region Socket keys

        /// <summary>
        /// Socket keys come in families: a base name such as send_to_address, copies suffixed _1 to
        /// _4, and _high and _low variants with the same suffixes.
        /// </summary>
        public const string network_protocol = "network_protocol";
        public const string tcp_mode = "tcp_mode";
        public const string connect_to_address = "connect_to_address";
        public const string connect_to_port = "connect_to_port";
        public const string connect_on = "connect_on";
        public const string listen_on_port = "listen_on_port";
        public const string maximum_clients = "maximum_clients";
        public const string connection_filter_mode = "connection_filter_mode";
        public const string connection_filter_address = "connection_filter_address";
        public const string connection_filter_address_1 = "connection_filter_address_1";
        public const string connection_filter_address_2 = "connection_filter_address_2";
        public const string connection_filter_address_3 = "connection_filter_address_3";
        public const string connection_filter_address_4 = "connection_filter_address_4";
        public const string connection_filter_address_high = "connection_filter_address_high";
        public const string connection_filter_address_high_1 = "connection_filter_address_high_1";
        public const string connection_filter_address_high_2 = "connection_filter_address_high_2";
        public const string connection_filter_address_high_3 = "connection_filter_address_high_3";
        public const string connection_filter_address_high_4 = "connection_filter_address_high_4";
        public const string connection_filter_address_low = "connection_filter_address_low";
        public const string connection_filter_address_low_1 = "connection_filter_address_low_1";
        public const string connection_filter_address_low_2 = "connection_filter_address_low_2";
        public const string connection_filter_address_low_3 = "connection_filter_address_low_3";
        public const string connection_filter_address_low_4 = "connection_filter_address_low_4";
        /// <summary>
        /// The enabled and range_enabled keys exist only with the suffixes _1 to _4 and have no
        /// unsuffixed base name.
        /// </summary>
        public const string connection_filter_enabled_1 = "connection_filter_enabled_1";
        public const string connection_filter_enabled_2 = "connection_filter_enabled_2";
        public const string connection_filter_enabled_3 = "connection_filter_enabled_3";
        public const string connection_filter_enabled_4 = "connection_filter_enabled_4";
        public const string connection_filter_range_enabled_1 = "connection_filter_range_enabled_1";
        public const string connection_filter_range_enabled_2 = "connection_filter_range_enabled_2";
        public const string connection_filter_range_enabled_3 = "connection_filter_range_enabled_3";
        public const string connection_filter_range_enabled_4 = "connection_filter_range_enabled_4";
        public const string receive_from_address = "receive_from_address";
        public const string receive_from_address_1 = "receive_from_address_1";
        public const string receive_from_address_2 = "receive_from_address_2";
        public const string receive_from_address_3 = "receive_from_address_3";
        public const string receive_from_address_4 = "receive_from_address_4";
        public const string receive_from_address_high = "receive_from_address_high";
        public const string receive_from_address_high_1 = "receive_from_address_high_1";
        public const string receive_from_address_high_2 = "receive_from_address_high_2";
        public const string receive_from_address_high_3 = "receive_from_address_high_3";
        public const string receive_from_address_high_4 = "receive_from_address_high_4";
        public const string receive_from_address_low = "receive_from_address_low";
        public const string receive_from_address_low_1 = "receive_from_address_low_1";
        public const string receive_from_address_low_2 = "receive_from_address_low_2";
        public const string receive_from_address_low_3 = "receive_from_address_low_3";
        public const string receive_from_address_low_4 = "receive_from_address_low_4";
        public const string receive_from_enabled_1 = "receive_from_enabled_1";
        public const string receive_from_enabled_2 = "receive_from_enabled_2";
        public const string receive_from_enabled_3 = "receive_from_enabled_3";
        public const string receive_from_enabled_4 = "receive_from_enabled_4";
        public const string receive_from_mode = "receive_from_mode";
        public const string receive_from_port = "receive_from_port";
        public const string receive_from_port_1 = "receive_from_port_1";
        public const string receive_from_port_2 = "receive_from_port_2";
        public const string receive_from_port_3 = "receive_from_port_3";
        public const string receive_from_port_4 = "receive_from_port_4";
        public const string receive_from_range_enabled_1 = "receive_from_range_enabled_1";
        public const string receive_from_range_enabled_2 = "receive_from_range_enabled_2";
        public const string receive_from_range_enabled_3 = "receive_from_range_enabled_3";
        public const string receive_from_range_enabled_4 = "receive_from_range_enabled_4";
        public const string receive_from_range_port = "receive_from_range_port";
        public const string receive_from_range_port_1 = "receive_from_range_port_1";
        public const string receive_from_range_port_2 = "receive_from_range_port_2";
        public const string receive_from_range_port_3 = "receive_from_range_port_3";
        public const string receive_from_range_port_4 = "receive_from_range_port_4";
        public const string send_to_address = "send_to_address";
        public const string send_to_address_1 = "send_to_address_1";
        public const string send_to_address_2 = "send_to_address_2";
        public const string send_to_address_3 = "send_to_address_3";
        public const string send_to_address_4 = "send_to_address_4";
        public const string send_to_address_high = "send_to_address_high";
        public const string send_to_address_high_1 = "send_to_address_high_1";
        public const string send_to_address_high_2 = "send_to_address_high_2";
        public const string send_to_address_high_3 = "send_to_address_high_3";
        public const string send_to_address_high_4 = "send_to_address_high_4";
        public const string send_to_address_low = "send_to_address_low";
        public const string send_to_address_low_1 = "send_to_address_low_1";
        public const string send_to_address_low_2 = "send_to_address_low_2";
        public const string send_to_address_low_3 = "send_to_address_low_3";
        public const string send_to_address_low_4 = "send_to_address_low_4";
        public const string send_to_enabled_1 = "send_to_enabled_1";
        public const string send_to_enabled_2 = "send_to_enabled_2";
        public const string send_to_enabled_3 = "send_to_enabled_3";
        public const string send_to_enabled_4 = "send_to_enabled_4";
        public const string send_to_mode = "send_to_mode";
        public const string send_to_port = "send_to_port";
        public const string send_to_port_1 = "send_to_port_1";
        public const string send_to_port_2 = "send_to_port_2";
        public const string send_to_port_3 = "send_to_port_3";
        public const string send_to_port_4 = "send_to_port_4";
        public const string send_to_range_enabled_1 = "send_to_range_enabled_1";
        public const string send_to_range_enabled_2 = "send_to_range_enabled_2";
        public const string send_to_range_enabled_3 = "send_to_range_enabled_3";
        public const string send_to_range_enabled_4 = "send_to_range_enabled_4";
        public const string send_to_range_port = "send_to_range_port";
        public const string send_to_range_port_1 = "send_to_range_port_1";
        public const string send_to_range_port_2 = "send_to_range_port_2";
        public const string send_to_range_port_3 = "send_to_range_port_3";
        public const string send_to_range_port_4 = "send_to_range_port_4";

        #endregion

        #region Advanced keys

        /// <summary>
        /// AdvancedSettings uses these for both writing and reading, so each key's text is both
        /// what appears in a Port{n}_Advanced section and what is looked up there.
        /// </summary>
        public const string disconnect_control_enabled = "disconnect_control_enabled";
        public const string network_watchdog_enabled = "network_watchdog_enabled";
        /// <summary>
        /// Each value key follows its _enabled key in AdvancedSettings, which writes and reads it
        /// only while that state is True.
        /// </summary>
        public const string network_watchdog = "network_watchdog";
        public const string network_watchdog_mode = "network_watchdog_mode";
        public const string serial_watchdog_enabled = "serial_watchdog_enabled";
        public const string serial_watchdog = "serial_watchdog";
        public const string send_control_enabled = "send_control_enabled";
        public const string character_count_enabled = "character_count_enabled";
        public const string character_count = "character_count";
        public const string forced_transmit_enabled = "forced_transmit_enabled";
        public const string forced_transmit = "forced_transmit";
        public const string intercharacter_timeout_enabled = "intercharacter_timeout_enabled";
        public const string intercharacter_timeout = "intercharacter_timeout";
        public const string delimiter_1_enabled = "delimiter_1_enabled";
        public const string delimiter_1 = "delimiter_1";
        public const string delimiter_2_enabled = "delimiter_2_enabled";
        public const string delimiter_2 = "delimiter_2";
        public const string delimiter_removal = "delimiter_removal";

        #endregion

        /// <summary>
        /// Each part is created with the object, so a request built with the default constructor
        /// can be serialized without setting them first.
        /// </summary>
        private GeneralSettings _generalSettings = new GeneralSettings();
        private NetworkSettings _networkSettings = new NetworkSettings();
        /// <summary>
        /// Starts empty; list position i holds port i + 1.
        /// </summary>
        private List<PortSettings> _portsSettings = new List<PortSettings>();

        public GeneralSettings GeneralSettings
        {
            get { return _generalSettings; }
            set { _generalSettings = value; }
        }

        public NetworkSettings NetworkSettings
        {
            get { return _networkSettings; }
            set { _networkSettings = value; }
        }

        /// <summary>
        /// No setter: the list object stays the same for the life of the request, and callers add
        /// or remove ports on it; FromStream clears and refills it in place.
        /// </summary>
        public List<PortSettings> PortsSettings
        {
            get { return _portsSettings; }
        }

        /// <summary>
        /// Leaves the port list empty, so ToStream on such an object writes no port sections.
        /// </summary>
        public ConfigurationRequest()
        {
        }

        public ConfigurationRequest(Stream configurationStream)
        {
            // Runs the same reading as the static FromStream, so the new object's port list holds
            // exactly the ports found in the stream.
            FromStream(this, configurationStream);
        }

        /// <summary>
        /// Appends every section to the stream and leaves it rewound.
        /// </summary>
        public static void ToStream(Stream serializationStream, ConfigurationRequest data)
        {
            // data is dereferenced directly, so it must not be null; its port list may be empty.
            GeneralSettings.ToStream(serializationStream, data.GeneralSettings);
            NetworkSettings.ToStream(serializationStream, data.NetworkSettings);
            // Port numbers come from list positions, not from any stored number: three entries are
            // written as ports 1, 2 and 3.
            for (int i = 0; i < data.PortsSettings.Count; i++)
            {
                SerialSettings.ToStream(serializationStream, data.PortsSettings[i].SerialSettings, i + 1);
                SocketSettings.ToStream(serializationStream, data.PortsSettings[i].SocketSettings, i + 1);
                // AdvancedSettings.ToStream sets Position to 0 as its last step, so each port's
                // write ends with the stream rewound.
                AdvancedSettings.ToStream(serializationStream, data.PortsSettings[i].AdvancedSettings, i + 1);
            }
        }

        /// <summary>
        /// Replaces the ports with those whose sections the stream holds, in port order.
        /// </summary>
        public static void FromStream(ConfigurationRequest configuration, Stream configurationStream)
        {
            // General and network settings are read into the objects already held, not into new
            // ones.
            GeneralSettings.FromStream(configuration.GeneralSettings, configurationStream);
            NetworkSettings.FromStream(configuration.NetworkSettings, configurationStream);

            // A separate INIParser over the same stream supplies the port numbers found in its
            // sections.
            List<int> portNumbers = new INIParser(configurationStream).PortsNumberList;
            // Sorted ascending so list order follows port number: ports found as 3 and 1 become
            // list entries 0 and 1, holding ports 1 and 3.
            portNumbers.Sort();

            // Cleared before refilling so ports from an earlier configuration do not remain; a
            // stream with no port sections leaves the list empty.
            configuration.PortsSettings.Clear();
            // The numbers need not be consecutive, but the list keeps only their order: ports 1
            // and 3 read back here are written again by ToStream as ports 1 and 2.
            foreach (int portNumber in portNumbers)
            {
                // A fresh PortSettings for each port means an advanced value whose option is
                // disabled comes from the AdvancedSettings defaults, not from the previous
                // configuration.
                PortSettings port = new PortSettings();
                SerialSettings.FromStream(port.SerialSettings, portNumber, configurationStream);
                SocketSettings.FromStream(port.SocketSettings, portNumber, configurationStream);
                AdvancedSettings.FromStream(port.AdvancedSettings, portNumber, configurationStream);
                // Added only after all three parts are read, so the list holds only complete
                // ports.
                configuration.PortsSettings.Add(port);
            }
        }
    }
}
