using System;

namespace SerialServerManager.UI
{
    /// <summary>
    /// Exception for SSM Console
    /// </summary>
    class ConsoleException : System.Exception
    {
        /// <summary>
        /// Specific Error messages.
        /// Return Codes & Messages:
        /// 0 = Success
        /// 1 = Configuration File is Invalid
        /// 2 = Configuration File is Incompatible with Device
        /// 3 = Firmware File is Invalid
        /// 4 = Firmware File is Incompatible with the Device
        /// 5 = Timeout
        /// 6 = Invalid Password
        /// 7 = No Device Found
        /// 8 = Invalid Command-Line Parameters
        /// 9 = Unexpected error
        /// </summary>
        public static readonly string[] ERROR_MESSAGES = {"Success",
                                                          "Configuration File is Invalid",
                                                          "Configuration File is Incompatible with Device",
                                                          "Firmware File is Invalid",
                                                          "Firmware File is Incompatible with the Device",
                                                          "Timeout",
                                                          "Invalid Password",
                                                          "No Device Found",  
                                                          "Invalid Command-Line Parameters",
                                                          "Unexpected error"};

        /// <summary>
        /// Error constants and indexes
        /// </summary>
        public const int RETURN_CODE_SUCCESS                     = 0;
        /// <summary>
        /// Each code is also the index of its text in ERROR_MESSAGES and is used as the process
        /// result code, so both lists must keep the same order; adding a code means adding its
        /// message at the same position.
        /// </summary>
        public const int RETURN_CODE_INVALID_COFIG_FILE          = 1;
        public const int RETURN_CODE_INCOMPATIBLE_COFIG_FILE     = 2;
        public const int RETURN_CODE_INVALID_FIRMWARE_FILE       = 3;
        public const int RETURN_CODE_INCOMPATIBLE_FIRMWARE_FILE  = 4;
        public const int RETURN_CODE_TIMEOUT                     = 5;
        public const int RETURN_CODE_INVALID_PASSWORD            = 6;
        public const int RETURN_CODE_NO_DEVICE_FOUND             = 7;
        public const int RETURN_CODE_INVALID_PARAMETERS          = 8;
        /// <summary>
        /// Highest code; ERROR_MESSAGES holds ten entries, so an errorCode outside 0 to 9 has no
        /// matching message.
        /// </summary>
        public const int RETURN_CODE_UNEXPECTED_ERROR            = 9;


        /// <summary>
        /// An error code for a specific code list.
        /// </summary>
        private int _errorCode;

        /// <summary>
        /// Console exception with an error message and inner exception.
        /// </summary>
        /// <param name="errorCode">Code position on the list</param>
        /// <param name="message">Custom message</param>
        /// <param name="innerException">Exception inside</param>
        public ConsoleException(int errorCode, string message, System.Exception innerException)
            : base(message, innerException)
                { this._errorCode = errorCode; }

        /// <summary>
        /// Console Exception with a especific message.
        /// </summary>
        /// <param name="errorCode">Code position on the list</param>
        /// <param name="message">Custom message</param>
        public ConsoleException(int errorCode, string message)
            : base(message)
                { this._errorCode = errorCode; }

        /// <summary>
        /// Gets the current error code.
        /// </summary>
        public int ErrorCode
        {
            get 
            { 
                return _errorCode; 
            }
        }
    }

     /// <summary>
     /// Info for connection type (Serial, GSM or LAN)
     /// and selected port:
     /// - connection type
     /// - ip Address
     /// - port
     /// </summary>
    class ConnectionInfo
    {
        public ConnectionType ConnectionType;
        /// <summary>
        /// Address and Port have no defaults beyond null and zero, so a caller must set them for
        /// connection types that use them.
        /// </summary>
        public string Address;
        public int Port;
    }

    /// <summary>
    /// Firmware parameters
    /// </summary>
    class UpgradeCommandParams
    {
        public string FileName;
        public string Password;
    }

    /// <summary>
    /// Configuration parameters
    /// </summary>
    class ConfigurationCommandParams: UpgradeCommandParams
    { }
}
