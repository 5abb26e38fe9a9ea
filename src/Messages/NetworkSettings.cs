/*
 * Holds the device's IP configuration and moves it to and from the network INI section. ToStream
 * always writes the mode's description, and adds address, mask and gateway only for StaticIP.
 * FromStream reads the mode first. It then tolerates missing address keys only when that mode is
 * DHCP, so both methods agree that a DHCP section may lack those keys.
 */
using System.IO;

namespace SerialServerManager.Messages
{
	public class NetworkSettings
	{
		DHCPMode _network_mode;
		string _ip_address = "";
		string _subnet_mask = "";
		string _default_gateway = "";

		public DHCPMode Network_mode
		{
			get { return _network_mode; }
			set { _network_mode = value; }
		}
		public string Ip_address
		{
			get { return _ip_address; }
			set { _ip_address = value; }
		}
		public string Subnet_mask
		{
			get { return _subnet_mask; }
			set { _subnet_mask = value; }
		}
		public string Default_gateway
		{
			get { return _default_gateway; }
			set { _default_gateway = value; }
		}

		public NetworkSettings()
		{
			SetDefaultValues();
		}
		public void SetDefaultValues()
		{
			Ip_address = "0.0.0.0";
			Subnet_mask = "255.255.255.0";
			Default_gateway = "0.0.0.0";
			Network_mode = DHCPMode.StaticIP;
		}
		
		public static void ToStream(Stream serializationStream, NetworkSettings data)
		{
			if (data == null)
			{
				return;
			}
			
			string sectionName=ConfigurationRequest.networkSectionName;
			INIParser serializationValues = new INIParser(serializationStream);
			serializationValues.SetValue(sectionName);
			serializationValues.SetValue(ConfigurationRequest.network_mode, Common.GetEnumsDescription(data.Network_mode));
			// Any mode other than StaticIP writes no address keys. When such text is read back,
			// only DHCP is accepted without them.
			if(data.Network_mode==DHCPMode.StaticIP)
			{
				serializationValues.SetValue(ConfigurationRequest.ip_address, data.Ip_address);
				serializationValues.SetValue(ConfigurationRequest.subnet_mask, data.Subnet_mask);
				serializationValues.SetValue(ConfigurationRequest.default_gateway, data.Default_gateway);
			}
			
			serializationValues.SetValue("");
			
			serializationStream.Position = 0;
		}
		
		public static void FromStream(NetworkSettings networkSettings, Stream networkDataStream)
		{
			string sectionName=ConfigurationRequest.networkSectionName;
			INIParser parser = new INIParser(networkDataStream);
			// This is read outside the try so that the catch below can test the mode. A missing
			// mode key is not caught here and propagates to the caller.
			networkSettings.Network_mode = (DHCPMode)Common.GetEnumByDescription(typeof(DHCPMode), parser.GetStringValue(sectionName, ConfigurationRequest.network_mode));
			
			try
			{
				// Keys are read in order. If a later key is missing, the earlier properties
				// already hold the new values while the rest keep their previous ones.
				networkSettings.Ip_address = parser.GetStringValue(sectionName, ConfigurationRequest.ip_address);
				networkSettings.Subnet_mask = parser.GetStringValue(sectionName, ConfigurationRequest.subnet_mask);
				networkSettings.Default_gateway = parser.GetStringValue(sectionName, ConfigurationRequest.default_gateway);
			}
			catch(INIParserException ex)
			{
				if(ex.ErrorCode!=INIParserException.RETURN_CODE_PARAMETER_NOT_FOUND)
				{
					throw ex;
				}
				//Отсутствие этих настроек ошибкой не считается, просто не читаем. В этом случае распаковываемый объект остается пустым и заполняется значениями по умолчанию.
				if(networkSettings.Network_mode!=DHCPMode.DHCP)
				{
					throw ex;
				}
			}
			
		}
	}
}
