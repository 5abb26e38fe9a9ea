/*
 * Defines an exception for device-description errors that carries a numeric code alongside the
 * message. Each code is also an index into the message table, so the code-only constructor looks
 * its text up there, while the other constructors take caller-supplied text and optionally a
 * wrapped cause.
 */
using System;

namespace SerialServerManager
{
    public class DeviceInfoException : Exception
    {
        public static readonly int
            RETURN_CODE_SUCCESS_PARSED = 0,
            RETURN_CODE_DEVICE_INFO_IS_NULL = 1,
            RETURN_CODE_INCORRECT_DEVICE_INFO_SECTION = 2,
            RETURN_CODE_INCORRECT_GENERAL_SECTION = 3,
            RETURN_CODE_INCORRECT_PORT_SECTION = 4,
            RETURN_CODE_DEVICE_PORT_INFO_IS_NULL = 5,
            RETURN_CODE_INVALID_PORTS_COUNT = 6;

        /// <summary>
        /// Entries 2 to 4 are format templates with {0} or {1} placeholders; the code-only
        /// constructor uses them unformatted, so filled-in text has to be formatted by the caller
        /// and passed to a message-taking constructor.
        /// </summary>
        public static readonly string[] ERROR_MESSAGES_ARRAY = {
                                                           "Success",
                                                           "Device Info is null.",
                                                           "Invalid Device_Info section. Original exception text:{0}",
                                                           "Invalid General section. Original exception text:{0}",
                                                           "Invalid Port{0} section. Original exception text:{1}",
                                                           "Device Port Info is null.",
                                                           "Invalid ports count"
                                                           };
        private int _errorCode;
     
        public DeviceInfoException(int errorCode, string message, Exception innerException) : base(message,innerException)
        {
            _errorCode = errorCode;
        }

        public DeviceInfoException(int errorCode, string message) : base(message)
        {
            _errorCode = errorCode;
        }

        /// <summary>
        /// A code outside 0 to 6 makes the array lookup throw IndexOutOfRangeException before this
        /// exception is built.
        /// </summary>
        public DeviceInfoException(int errorCode) : base(ERROR_MESSAGES_ARRAY[errorCode])
        {
            _errorCode = errorCode;
        }

        public int ErrorCode
        {
            get { return _errorCode; }
        }
    }
}
