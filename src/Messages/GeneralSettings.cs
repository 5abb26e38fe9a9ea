/*
 * Holds the general device settings (server name and password) and moves them to and from one INI
 * section through INIParser. ToStream writes the server name and a hex text of the password's
 * ASCII bytes, using NewPassword instead of Password when IsPasswordChanged is set, then rewinds
 * the stream. FromStream reverses the hex step into Password and leaves the change flag and
 * NewPassword untouched.
 */
using System.Text;
using System.IO;

namespace SerialServerManager.Messages
{
	public class GeneralSettings
	{
		string _server_name = "";
		string _password = "";
		bool _isPasswordChanged = false;
		string _newPassword;

		public string Server_name
		{
			get { return _server_name; }
			set { _server_name = value; }
		}
		public bool IsPasswordChanged
		{
			get { return _isPasswordChanged; }
			set { _isPasswordChanged = value; }
		}
		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}
		public string NewPassword
		{
			get { return _newPassword; }
			set { _newPassword = value; }
		}
		
		public GeneralSettings()
		{
			SetDefaultValues();
		}
		public void SetDefaultValues()
		{
			Server_name = "VESR904";
			Password = "1";
			IsPasswordChanged = false;
			NewPassword = null;
		}
		
		public static void ToStream(Stream serializationStream, GeneralSettings data)
		{
			if (data == null)
			{
				return;
			}
			
			INIParser fp = new INIParser(serializationStream);
			fp.SetValue(ConfigurationRequest.generalSectionName);
			fp.SetValue(ConfigurationRequest.server_name, data.Server_name);
            if (data.IsPasswordChanged)
            {
                // NewPassword must be non-null here, because encoding a null string throws
                // ArgumentNullException. For example, "1" becomes the single ASCII byte 0x31
                // before BytesToStrHex turns it into text.
                fp.SetValue(ConfigurationRequest.password, SerialServerManager.Common.BytesToStrHex(ASCIIEncoding.ASCII.GetBytes(data.NewPassword)));
            }
            else
            {
                fp.SetValue(ConfigurationRequest.password, SerialServerManager.Common.BytesToStrHex(ASCIIEncoding.ASCII.GetBytes(data.Password)));
            }
			
			fp.SetValue("");
			
			// Rewinds so the caller can read the INI text from its start. The early return for
			// null data skips this.
			serializationStream.Position = 0;
			
		}
		
		public static void FromStream(GeneralSettings generalSettings, Stream generalDataStream)
		{
			string sectionName = ConfigurationRequest.generalSectionName;
			INIParser parser = new INIParser(generalDataStream);
			
			generalSettings.Server_name = parser.GetStringValue(sectionName, ConfigurationRequest.server_name);
			generalSettings.Password = ASCIIEncoding.ASCII.GetString(SerialServerManager.Common.StrHexToBytes(parser.GetStringValue(sectionName, ConfigurationRequest.password)));
		}
	}
}
