/*
 * Holds the advanced options of one device port and converts them to and from that port's INI
 * section, whose name comes from advancedSectionNameTemplate and the port number. Each option has
 * an OptionEnableState. Most also have a value, and the network watchdog has a mode as well.
 * ToStream and FromStream walk the options in the same order under the same rule: the state is
 * always handled, but its value only when the state is True, so reading must take the state before
 * its value. States and the watchdog mode are stored as description text through
 * Common.GetEnumsDescription and turned back into enums with Common.GetEnumByDescription.
 */
using System;

namespace SerialServerManager.Messages
{
    /// <summary>
    /// The advanced options of one device port: disconnect control, network and serial watchdogs,
    /// send control with its character count, forced transmit, intercharacter timeout and two
    /// delimiters. Every option's state is written; its value only while the option is enabled.
    /// </summary>
    public class AdvancedSettings
    {
        /// <summary>
        /// Each _enabled field gates the field after it: that value is written or read only while
        /// the state is True.
        /// </summary>
        private OptionEnableState _disconnect_control_enabled;
        private OptionEnableState _network_watchdog_enabled;
        private UInt16 _network_watchdog;
        private OptionEnableState _serial_watchdog_enabled;
        private UInt16 _serial_watchdog;
        private OptionEnableState _send_control_enabled;
        private OptionEnableState _character_count_enabled;
        private UInt16 _character_count;
        private OptionEnableState _forced_transmit_enabled;
        private UInt16 _forced_transmit;
        private OptionEnableState _intercharacter_timeout_enabled;
        private UInt16 _intercharacter_timeout;
        private OptionEnableState _delimiter_1_enabled;
        private Byte _delimiter_1;
        private OptionEnableState _delimiter_2_enabled;
        private Byte _delimiter_2;
        /// <summary>
        /// Written and read together with _network_watchdog, and like it only while
        /// _network_watchdog_enabled is True.
        /// </summary>
        private EPANetworkWatchdogMode _network_watchdog_mode;
        /// <summary>
        /// A state with no value of its own; ToStream always writes it and FromStream always reads
        /// it.
        /// </summary>
        private OptionEnableState _delimiter_removal;

        /// <summary>
        /// Properties are plain accessors with no range checks; Network_watchdog, for example,
        /// accepts any UInt16 from 0 to 65535.
        /// </summary>
        public OptionEnableState Disconnect_control_enabled
        {
            get { return _disconnect_control_enabled; }
            set { _disconnect_control_enabled = value; }
        }
        public OptionEnableState Network_watchdog_enabled
        {
            get { return _network_watchdog_enabled; }
            set { _network_watchdog_enabled = value; }
        }
        public UInt16 Network_watchdog
        {
            get { return _network_watchdog; }
            set { _network_watchdog = value; }
        }
        public OptionEnableState Serial_watchdog_enabled
        {
            get { return _serial_watchdog_enabled; }
            set { _serial_watchdog_enabled = value; }
        }
        public UInt16 Serial_watchdog
        {
            get { return _serial_watchdog; }
            set { _serial_watchdog = value; }
        }
        public OptionEnableState Send_control_enabled
        {
            get { return _send_control_enabled; }
            set { _send_control_enabled = value; }
        }
        public OptionEnableState Character_count_enabled
        {
            get { return _character_count_enabled; }
            set { _character_count_enabled = value; }
        }
        public UInt16 Character_count
        {
            get { return _character_count; }
            set { _character_count = value; }
        }
        public OptionEnableState Forced_transmit_enabled
        {
            get { return _forced_transmit_enabled; }
            set { _forced_transmit_enabled = value; }
        }
        public UInt16 Forced_transmit
        {
            get { return _forced_transmit; }
            set { _forced_transmit = value; }
        }
        public OptionEnableState Intercharacter_timeout_enabled
        {
            get { return _intercharacter_timeout_enabled; }
            set { _intercharacter_timeout_enabled = value; }
        }
        public UInt16 Intercharacter_timeout
        {
            get { return _intercharacter_timeout; }
            set { _intercharacter_timeout = value; }
        }
        public OptionEnableState Delimiter_1_enabled
        {
            get { return _delimiter_1_enabled; }
            set { _delimiter_1_enabled = value; }
        }
        public Byte Delimiter_1
        {
            get { return _delimiter_1; }
            set { _delimiter_1 = value; }
        }
        public OptionEnableState Delimiter_2_enabled
        {
            get { return _delimiter_2_enabled; }
            set { _delimiter_2_enabled = value; }
        }
        public Byte Delimiter_2
        {
            get { return _delimiter_2; }
            set { _delimiter_2 = value; }
        }
        public EPANetworkWatchdogMode Network_watchdog_mode
        {
            get { return _network_watchdog_mode; }
            set { _network_watchdog_mode = value; }
        }
        public OptionEnableState Delimiter_removal
        {
            get { return _delimiter_removal; }
            set { _delimiter_removal = value; }
        }

        /// <summary>
        /// Starts from the defaults, so an object later filled by FromStream keeps these values for
        /// every option the stream marks as disabled.
        /// </summary>
        public AdvancedSettings()
        {
            SetDefaultValues();
        }

        /// <summary>
        /// Every option starts disabled; the numbers set here are what ToStream writes if a state
        /// is later set to True without its value being changed.
        /// </summary>
        public void SetDefaultValues()
        {
            this.Disconnect_control_enabled = OptionEnableState.False;
            this.Network_watchdog_enabled = OptionEnableState.False;
            this.Network_watchdog = 30;
            this.Network_watchdog_mode = EPANetworkWatchdogMode.ECFG_PANW_CONNECTION_IDLE;
            this.Serial_watchdog_enabled = OptionEnableState.False;
            this.Serial_watchdog = 30;
            this.Send_control_enabled = OptionEnableState.False;
            this.Character_count_enabled = OptionEnableState.False;
            this.Character_count = 1;
            this.Forced_transmit_enabled = OptionEnableState.False;
            this.Forced_transmit = 10;
            this.Intercharacter_timeout_enabled = OptionEnableState.False;
            this.Intercharacter_timeout = 10;
            this.Delimiter_1_enabled = OptionEnableState.False;
            this.Delimiter_1 = 13;
            this.Delimiter_2_enabled = OptionEnableState.False;
            this.Delimiter_2 = 10;
            this.Delimiter_removal = OptionEnableState.False;
        }

        /// <summary>
        /// Writes the section for portNumber: the section name first, then each option's state,
        /// with its value right after it when enabled. With only the serial watchdog enabled at its
        /// default, for example, serial_watchdog_enabled and serial_watchdog with 30 are written,
        /// while network_watchdog and network_watchdog_mode are left out.
        /// </summary>
        public static void ToStream(System.IO.Stream serializationStream, AdvancedSettings data, int portNumber)
        {
            // A null data writes nothing and leaves the stream position where it was.
            if (data == null) { return; }

            INIParser parser = new INIParser(serializationStream);
            // For port 2 the template gives Port2_Advanced; the number comes from the caller, not
            // from this object.
            parser.SetValue(string.Format(ConfigurationRequest.advancedSectionNameTemplate, portNumber));
            parser.SetValue(ConfigurationRequest.disconnect_control_enabled, Common.GetEnumsDescription(data.Disconnect_control_enabled));
            parser.SetValue(ConfigurationRequest.network_watchdog_enabled, Common.GetEnumsDescription(data.Network_watchdog_enabled));
            // The mode belongs to the network watchdog, so it is skipped along with it.
            if (data.Network_watchdog_enabled == OptionEnableState.True)
            {
                // UInt16.ToString gives plain decimal digits, so 30 is written as 30.
                parser.SetValue(ConfigurationRequest.network_watchdog, data.Network_watchdog.ToString());
                parser.SetValue(ConfigurationRequest.network_watchdog_mode, Common.GetEnumsDescription(data.Network_watchdog_mode));
            }
            parser.SetValue(ConfigurationRequest.serial_watchdog_enabled, Common.GetEnumsDescription(data.Serial_watchdog_enabled));
            if (data.Serial_watchdog_enabled == OptionEnableState.True)
            {
                parser.SetValue(ConfigurationRequest.serial_watchdog, data.Serial_watchdog.ToString());
            }
            parser.SetValue(ConfigurationRequest.send_control_enabled, Common.GetEnumsDescription(data.Send_control_enabled));
            parser.SetValue(ConfigurationRequest.character_count_enabled, Common.GetEnumsDescription(data.Character_count_enabled));
            // The character count is gated by its own state, not by Send_control_enabled.
            if (data.Character_count_enabled == OptionEnableState.True)
            {
                parser.SetValue(ConfigurationRequest.character_count, data.Character_count.ToString());
            }
            parser.SetValue(ConfigurationRequest.forced_transmit_enabled, Common.GetEnumsDescription(data.Forced_transmit_enabled));
            if (data.Forced_transmit_enabled == OptionEnableState.True)
            {
                parser.SetValue(ConfigurationRequest.forced_transmit, data.Forced_transmit.ToString());
            }
            parser.SetValue(ConfigurationRequest.intercharacter_timeout_enabled, Common.GetEnumsDescription(data.Intercharacter_timeout_enabled));
            if (data.Intercharacter_timeout_enabled == OptionEnableState.True)
            {
                parser.SetValue(ConfigurationRequest.intercharacter_timeout, data.Intercharacter_timeout.ToString());
            }
            parser.SetValue(ConfigurationRequest.delimiter_1_enabled, Common.GetEnumsDescription(data.Delimiter_1_enabled));
            if (data.Delimiter_1_enabled == OptionEnableState.True)
            {
                parser.SetValue(ConfigurationRequest.delimiter_1, data.Delimiter_1.ToString());
            }
            parser.SetValue(ConfigurationRequest.delimiter_2_enabled, Common.GetEnumsDescription(data.Delimiter_2_enabled));
            if (data.Delimiter_2_enabled == OptionEnableState.True)
            {
                parser.SetValue(ConfigurationRequest.delimiter_2, data.Delimiter_2.ToString());
            }
            parser.SetValue(ConfigurationRequest.delimiter_removal, Common.GetEnumsDescription(data.Delimiter_removal));
            parser.SetValue("");

            // Rewinds after writing so that whatever reads the stream next starts at its
            // beginning.
            serializationStream.Position = 0;
        }

        /// <summary>
        /// A value whose option is disabled keeps what the object held before.
        /// </summary>
        public static void FromStream(AdvancedSettings advancedSettings, int portNumber, System.IO.Stream advancedDataStream)
        {
            // Built from the same template and port number as in ToStream, so a section written
            // for port 3 is read back by passing 3.
            string section = string.Format(ConfigurationRequest.advancedSectionNameTemplate, portNumber);
            INIParser parser = new INIParser(advancedDataStream);

            // Each state is assigned before the check that follows it, so the check uses the value
            // just read from the stream.
            advancedSettings.Disconnect_control_enabled = ReadState(parser, section, ConfigurationRequest.disconnect_control_enabled);
            advancedSettings.Network_watchdog_enabled = ReadState(parser, section, ConfigurationRequest.network_watchdog_enabled);
            if (advancedSettings.Network_watchdog_enabled == OptionEnableState.True)
            {
                // Read only when enabled; otherwise Network_watchdog and Network_watchdog_mode
                // keep their earlier values, such as 30 and ECFG_PANW_CONNECTION_IDLE on an object
                // fresh from the constructor.
                advancedSettings.Network_watchdog = parser.GetuShortValue(section, ConfigurationRequest.network_watchdog);
                advancedSettings.Network_watchdog_mode = (EPANetworkWatchdogMode)Common.GetEnumByDescription(typeof(EPANetworkWatchdogMode), parser.GetStringValue(section, ConfigurationRequest.network_watchdog_mode));
            }
            advancedSettings.Serial_watchdog_enabled = ReadState(parser, section, ConfigurationRequest.serial_watchdog_enabled);
            if (advancedSettings.Serial_watchdog_enabled == OptionEnableState.True)
            {
                advancedSettings.Serial_watchdog = parser.GetuShortValue(section, ConfigurationRequest.serial_watchdog);
            }
            advancedSettings.Send_control_enabled = ReadState(parser, section, ConfigurationRequest.send_control_enabled);
            // Send control has only a state; the character count after it has its own state and
            // value, read the same way as the watchdogs.
            advancedSettings.Character_count_enabled = ReadState(parser, section, ConfigurationRequest.character_count_enabled);
            if (advancedSettings.Character_count_enabled == OptionEnableState.True)
            {
                advancedSettings.Character_count = parser.GetuShortValue(section, ConfigurationRequest.character_count);
            }
            advancedSettings.Forced_transmit_enabled = ReadState(parser, section, ConfigurationRequest.forced_transmit_enabled);
            if (advancedSettings.Forced_transmit_enabled == OptionEnableState.True)
            {
                advancedSettings.Forced_transmit = parser.GetuShortValue(section, ConfigurationRequest.forced_transmit);
            }
            advancedSettings.Intercharacter_timeout_enabled = ReadState(parser, section, ConfigurationRequest.intercharacter_timeout_enabled);
            if (advancedSettings.Intercharacter_timeout_enabled == OptionEnableState.True)
            {
                advancedSettings.Intercharacter_timeout = parser.GetuShortValue(section, ConfigurationRequest.intercharacter_timeout);
            }
            advancedSettings.Delimiter_1_enabled = ReadState(parser, section, ConfigurationRequest.delimiter_1_enabled);
            if (advancedSettings.Delimiter_1_enabled == OptionEnableState.True)
            {
                // Delimiters are read back as bytes, matching the Byte.ToString text that ToStream
                // writes.
                advancedSettings.Delimiter_1 = parser.GetByteValue(section, ConfigurationRequest.delimiter_1);
            }
            advancedSettings.Delimiter_2_enabled = ReadState(parser, section, ConfigurationRequest.delimiter_2_enabled);
            if (advancedSettings.Delimiter_2_enabled == OptionEnableState.True)
            {
                advancedSettings.Delimiter_2 = parser.GetByteValue(section, ConfigurationRequest.delimiter_2);
            }
            // Read whatever the other states are, just as ToStream writes it whatever they are.
            advancedSettings.Delimiter_removal = ReadState(parser, section, ConfigurationRequest.delimiter_removal);
        }

        /// <summary>
        /// Turns the description text stored under key back into an OptionEnableState. It reverses
        /// the Common.GetEnumsDescription calls in ToStream, so both directions depend on the same
        /// descriptions.
        /// </summary>
        static OptionEnableState ReadState(INIParser parser, string section, string key)
        {
            return (OptionEnableState)Common.GetEnumByDescription(typeof(OptionEnableState), parser.GetStringValue(section, key));
        }
    }
}
