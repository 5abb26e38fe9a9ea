/*
 * Maps enum values to and from the Text of their Description attribute by reflection. It also
 * holds constants for discovery messages: the query template, the pieces used to split and parse
 * replies, and the buffer size that the receive loops read into.
 */
using System;
using System.Reflection;

namespace SerialServerManager.Messages
{
    internal class Common
    {
        /// <summary>
        /// Looks up the member whose name matches the value's ToString text. If that member has a
        /// Description attribute, its Text is returned. Otherwise, including for values with no
        /// named member, the ToString text is returned.
        /// </summary>
        public static string GetEnumsDescription(Enum en)
        {
            Type type = en.GetType();
            MemberInfo[] memebers = type.GetMember(en.ToString());

            if (memebers != null && memebers.Length > 0)
            {
                Object[] attributes = memebers[0].GetCustomAttributes(typeof(Description), false);
                if (attributes!=null && attributes.Length > 0)
                    return ((Description)attributes[0]).Text;
            }

            return en.ToString();
        }

        /// <summary>
        /// Returns the first value, in GetValues order, whose description matches
        /// case-insensitively. Both sides are upper-cased before comparing. If no value matches, it
        /// throws.
        /// </summary>
        public static Enum GetEnumByDescription(Type enumType, string enumDescription)
        {
            foreach (Enum tmp in Enum.GetValues(enumType))
            {
                if (GetEnumsDescription(tmp).ToUpper() == enumDescription.ToUpper())
                    return tmp;
            }
            throw new Exception(String.Format("Element not found. Description: '{0}'. Enum type: '{1}'", enumDescription, enumType.ToString()));
        }

		public static readonly Byte FUNC_CODE_SEARCH = 0xAC; // Functional code for discovery
		
		public static readonly String SEARCH_MESSAGE_REQUEST = "Query: Device=\"/{0}/{1}/*\"\r\n";

		public static readonly String SEARCH_MESSAGE_RESPONSE_SPLITTER = "\"\r\n";

		public static readonly Char SEARCH_MESSAGE_RESPONSE_EQUAL = '=';
		public static readonly Char SEARCH_MESSAGE_RESPONSE_QUOTE = '"';


		public static readonly int MESSAGE_MAX_LENGTH = 10000; // assume max message length
    }
}
