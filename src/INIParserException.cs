/*
 * Defines an exception that carries an integer error code with its message. Callers either pass
 * their own message and inner exception, or pass one of the code constants plus format arguments
 * to build the message from the table.
 */
using System;

namespace SerialServerManager {
    public class INIParserException : Exception
    {
          private int _errorCode;

            public int ErrorCode
            {
                  get { return _errorCode; }
            }

          public static readonly int RETURN_CODE_SECTION_NOT_FOUND              = 1;
          public static readonly int RETURN_CODE_PARAMETER_NOT_FOUND            = 2;
          public static readonly int RETURN_CODE_STREAM_NOT_INITIALIZED         = 3;

          /// <summary>
          /// The table is indexed directly by error code, so each entry's position must match its
          /// constant.
          /// </summary>
          public static readonly string[] ERROR_MESSAGES_ARRAY                  = 
            {
                  "", //Array starts from 1(RETURN_CODE_SECTION_NOT_FOUND)
                  "Section '{0}' not found",
                  "Parameter with name:'{0}' not found in section '{1}'",
                  "Work stream was not initialized."
            };

          public INIParserException(int errorCode, string message, Exception innerException) 
            : base(message, innerException) 
          { 
                _errorCode = errorCode;
          }

          /// <summary>
          /// For example, code 2 with arguments "port" and "main" gives "Parameter with name:'port'
          /// not found in section 'main'".
          /// </summary>
          public INIParserException(int errorCode, params object[] args)
            :base(String.Format(ERROR_MESSAGES_ARRAY[errorCode], args))
          {
                _errorCode = errorCode;
          }
    }
}
