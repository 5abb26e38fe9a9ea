using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace SerialServerManager
{
    /// <summary>
    /// Ports, timeouts and byte helpers shared by the transports, the engines and the screens.
    /// Multi-byte numbers travel most significant byte first, like the CRC.
    /// </summary>
    public class Common
    {
        #region Ports

        public const int PORT_NUMBER_SEARCH_UDP = 5010;
        public const int PORT_NUMBER_SEARCH_TCP = 5010;
        public const int PORT_NUMBER_CONFIGURATION_UDP_DEFAULT = 9999;
        public const int PORT_NUMBER_CONFIGURATION_TCP_DEFAULT = 9999;
        public const int PORT_NUMBER_UPDATE_UDP_FIRMWARE = 5020;
        public const int PORT_NUMBER_UPDATE_TCP_FIRMWARE = 5020;

        #endregion

        #region Timeouts, ms

        /// <summary>How long a network search listens for replies to one broadcast.</summary>
        public const int TIMEOUT_SEARCH_RECIEVE = 3000;
        /// <summary>One receive slice while a network search listens.</summary>
        public const int TIMEOUT_DISCOVERY_RECEIVE = 500;
        /// <summary>The reply to a search through one connection point.</summary>
        public const int TIMEOUT_SERIAL_DISCOVERY_RECEIVE = 3000;
        public const int TIMEOUT_GET_CONFIG_RECIEVE = 5000;
        public const int TIMEOUT_SET_CONFIG_RECIEVE = 5000;
        public const int TIMEOUT_UPGRADE_RECIEVE = 10000;

        #endregion

        /// <summary>
        /// The folder of the executable, ending with a separator.
        /// </summary>
        public static readonly string STARTUP_DIRECTORY_NAME =
            AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

        /// <summary>
        /// An open form of the application by its Name, or null.
        /// </summary>
        public static Form GetApplicationFormByName(string name)
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.Name == name)
                    return form;
            }
            return null;
        }

        public static byte[] ConvertToBytes(UInt16 value)
        {
            return new byte[] { (byte)(value >> 8), (byte)value };
        }

        public static int ConvertFromBytes(byte[] data, int offset, int length)
        {
            int value = 0;
            for (int i = offset; i < offset + length; i++)
                value = (value << 8) | data[i];
            return value;
        }

        /// <summary>
        /// "0A1B" gives { 0x0A, 0x1B }.
        /// </summary>
        public static byte[] StrHexToBytes(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }

        public static string BytesToStrHex(byte[] data)
        {
            return BytesToStrHex(data, 0, data.Length, "");
        }

        public static string BytesToStrHex(byte[] data, int offset, int count, string separator)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = offset; i < offset + count; i++)
            {
                if (i > offset)
                    sb.Append(separator);
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }

        public static string BytesToTraceString(byte[] data)
        {
            return BytesToTraceString(data, 0, data.Length);
        }

        /// <summary>
        /// Sixteen bytes a line, each line ending with a line break.
        /// </summary>
        public static string BytesToTraceString(byte[] data, int offset, int count)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = offset; i < offset + count; i += 16)
                sb.AppendLine(BytesToStrHex(data, i, Math.Min(16, offset + count - i), " "));
            return sb.ToString();
        }

        public static bool ArraysEqual(byte[] a, int aOffset, byte[] b, int bOffset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (a[aOffset + i] != b[bOffset + i])
                    return false;
            }
            return true;
        }
    }
}
