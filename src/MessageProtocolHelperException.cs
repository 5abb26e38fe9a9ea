/*
 * Defines an exception for framed-message protocol failures that carries a numeric code with its
 * message. The codes are compile-time constants running 0 to 9, and each doubles as an index into
 * ERROR_MESSAGES, whose entries line up one to one; the code-only constructor relies on that to
 * pick its text, while the other constructors take caller-supplied text and optionally a wrapped
 * cause.
 */
using System;

namespace SerialServerManager
{
    public class MessageProtocolHelperException : Exception
    {
        /// <summary>
        /// Codes 2 to 8 name single checks on a received frame: start byte, frame size, NACK,
        /// response type, MAC address, CRC and end byte.
        /// </summary>
        public const int 
            RETURN_CODE_SUCCESS = 0,
            RETURN_CODE_ZERO_LENGTH = 1,
            RETURN_CODE_RECIEVE_INVALID_START_BYTE = 2,
            RETURN_CODE_RECIEVE_INVALID_FRAME_SIZE = 3,
            RETURN_CODE_RECIEVE_NACK = 4,
            RETURN_CODE_RECIEVE_INVALID_RESPONSE_TYPE = 5,
            RETURN_CODE_RECIEVE_INVALID_MAC = 6,
            RETURN_CODE_RECIEVE_INVALID_CRC = 7,
            RETURN_CODE_RECIEVE_INVALID_END_BYTE = 8,
            RETURN_CODE_UNEXPECTED = 9;

        public static readonly string[] ERROR_MESSAGES =
                                                         {
                                                             "Success",
                                                             "Device response is empty",
                                                             "Invalid start byte",
                                                             "Invalid frame size",
                                                             "Nack received",
                                                             "Invalid response type",
                                                             "Invalid MAC address",
                                                             "Invalid CRC",
                                                             "Invalid end byte",
                                                             "Unexpected error"
                                                         };
        private int _errorCode;

        public MessageProtocolHelperException(int errorCode, string message, Exception innerException)
            : base(message, innerException)
        {
            _errorCode = errorCode;
        }
        public MessageProtocolHelperException(int errorCode, string message)
            : base(message)
        {
            _errorCode = errorCode;
        }

        /// <summary>
        /// A code outside 0 to 9 makes the lookup throw IndexOutOfRangeException instead of
        /// building this exception.
        /// </summary>
        public MessageProtocolHelperException(int errorCode)
            : base(ERROR_MESSAGES[errorCode])
        {
            _errorCode = errorCode;
        }

        public int ErrorCode
        {
            get { return _errorCode; }
        }
    }
}
