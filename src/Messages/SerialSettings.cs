/*
 * Holds the settings of one serial port and moves them to and from a per-port INI section, named
 * by formatting serialSectionNameTemplate with the port number. ToStream writes description, mode,
 * stop bits, parity and flow control via Common.GetEnumsDescription, but writes baud rate and data
 * bits as their underlying integers. FromStream maps every key back through
 * Common.GetEnumByDescription and casts the result. Unlike NetworkSettings, no INIParserException
 * is caught here, so any missing key stops reading and leaves the earlier properties already
 * assigned.
 */
using System.IO;
using System.ComponentModel;

namespace SerialServerManager.Messages
{
	public class SerialSettings
	{
        string _port_description = "";
		SerialPortMode _serial_mode;
		BaudRate _baud_rate;
		DataBits _data_bits;
		StopBits _stop_bits;
		Parity _parity;
		FlowControl _flow_control;

		public SerialSettings()
		{
			SetDefaultValues();
		}
		/// <summary>
		/// This is public so a caller can reset an existing object. FromStream does not call it, so
		/// the keys it reads overwrite whatever values the object already holds.
		/// </summary>
		public void SetDefaultValues()
		{
            Port_description = "Default Description";
			Serial_mode = SerialPortMode.RS232;
			Parity = Parity.N;
			Stop_bits = StopBits.sb1;
			Flow_control = FlowControl.N;
			Data_bits = DataBits.db8;
			Baud_rate = BaudRate.br9600;
		}

        /// <summary>
        /// Описание порта.
        /// </summary>
        public string Port_description
        {
            get { return _port_description; }
            set { _port_description = value; }
        }

		public SerialPortMode Serial_mode
		{
			get { return _serial_mode; }
			set { _serial_mode = value; }
		}
		public BaudRate Baud_rate
		{
			get { return _baud_rate; }
			set { _baud_rate = value; }
		}
		public DataBits Data_bits
		{
			get { return _data_bits; }
			set { _data_bits = value; }
		}
		public StopBits Stop_bits
		{
			get { return _stop_bits; }
			set { _stop_bits = value; }
		}
		public Parity Parity
		{
			get { return _parity; }
			set { _parity = value; }
		}
		public FlowControl Flow_control
		{
			get { return _flow_control; }
			set { _flow_control = value; }
		}

		/// <summary>
		/// A null serialData writes nothing and leaves the stream position unchanged.
		/// </summary>
		public static void ToStream(Stream serializationStream, SerialSettings serialData, int portNumber)
		{
			if (serialData == null)
			{
				return;
			}
			
			INIParser serializationValues = new INIParser(serializationStream);
			// string.Format inserts portNumber into the template, so FromStream must be given the
			// same number to find this section.
			serializationValues.SetValue(string.Format(ConfigurationRequest.serialSectionNameTemplate, portNumber));
			serializationValues.SetValue(ConfigurationRequest.port_description, serialData.Port_description);
			serializationValues.SetValue(ConfigurationRequest.serial_mode, Common.GetEnumsDescription(serialData.Serial_mode));
			// Baud rate and data bits are written as the enum's integer value, not as a
			// description string.
			serializationValues.SetValue(ConfigurationRequest.baudrate, ((int)serialData.Baud_rate).ToString());
			serializationValues.SetValue(ConfigurationRequest.databits, ((int)serialData.Data_bits).ToString());
			serializationValues.SetValue(ConfigurationRequest.stopbits, Common.GetEnumsDescription(serialData.Stop_bits));
			serializationValues.SetValue(ConfigurationRequest.parity, Common.GetEnumsDescription(serialData.Parity));
			serializationValues.SetValue(ConfigurationRequest.flow_control, Common.GetEnumsDescription(serialData.Flow_control));
			
			serializationValues.SetValue("");
			
			// Rewinds so the INI text can be read from its start.
			serializationStream.Position = 0;
		}
		
		public static void FromStream(SerialSettings serialSettings, int portNumber, Stream serialDataStream)
		{
			// The port number is passed as a string here. For a non-negative int this formats to
			// the same text that ToStream produced from the int.
			string serial_section_name = string.Format(ConfigurationRequest.serialSectionNameTemplate, portNumber.ToString());
			INIParser serializationValues = new INIParser(serialDataStream);
			serialSettings.Port_description = serializationValues.GetStringValue(serial_section_name, ConfigurationRequest.port_description);
            serialSettings.Serial_mode = (SerialPortMode)Common.GetEnumByDescription(typeof(SerialPortMode), serializationValues.GetStringValue(serial_section_name, ConfigurationRequest.serial_mode));
			serialSettings.Baud_rate = (BaudRate)Common.GetEnumByDescription(typeof(BaudRate), serializationValues.GetStringValue(serial_section_name, ConfigurationRequest.baudrate));
			serialSettings.Data_bits = (DataBits)Common.GetEnumByDescription(typeof(DataBits), serializationValues.GetStringValue(serial_section_name, ConfigurationRequest.databits));
			serialSettings.Stop_bits = (StopBits)Common.GetEnumByDescription(typeof(StopBits), serializationValues.GetStringValue(serial_section_name, ConfigurationRequest.stopbits));
			serialSettings.Parity = (Parity)Common.GetEnumByDescription(typeof(Parity), serializationValues.GetStringValue(serial_section_name, ConfigurationRequest.parity));
			serialSettings.Flow_control = (FlowControl)Common.GetEnumByDescription(typeof(FlowControl), serializationValues.GetStringValue(serial_section_name, ConfigurationRequest.flow_control));
		}
	}
}
