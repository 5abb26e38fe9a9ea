using System;
using System.Collections.Generic;
using System.IO;

namespace SerialServerManager.Messages
{
    /// <summary>
    ///  Response to the search message that all devices listen for.
    /// </summary>
    public class SearchResponse
    {
        #region Param Keys for dictionary
        public static readonly string PARAM_KEY_COMPANY_NAME = "Mfg";
        public static readonly string PARAM_KEY_PRODUCT_FAMILY = "Family"; // eg. "ERSHIP3"
        public static readonly string PARAM_KEY_PRODUCT_MODEL_NUMBER = "Model"; // eg. "DS558"
        public static readonly string PARAM_KEY_PRODUCT_DEVICE_TYPE_NUMBER = "DeviceType"; // eg. "112"
        public static readonly string PARAM_KEY_DEVICE_FIRMWARE_VERSION = "Firmware"; // eg. "C058-DS558-F120.bix"
        public static readonly string PARAM_KEY_IP_ADDRESS = "IPAddr"; // eg. "192.168.1.13"
        public static readonly string PARAM_KEY_SUBNET_MASK = "Netmask"; // eg. "255.255.255.0"
        public static readonly string PARAM_KEY_CONFIGURATION_PORT = "ConfigPort"; // eg. "9999"
        public static readonly string PARAM_KEY_DEVICE_NAME = "Name"; // eg. "DeviceMaster 3"
        public static readonly string PARAM_KEY_MAC_ADDRESS = "MAC"; // eg. "00:20:4a:7f:81:01"
        #endregion

        /// <summary>
        /// Keys are case-sensitive, so lookups must use the PARAM_KEY constants exactly as spelled.
        /// </summary>
        private Dictionary<string, string> _params = new Dictionary<string, string>();
        public Dictionary<string, string> Params
        {
            get { return this._params; }
            set { this._params = value; }
        }

        /// <summary>
        ///  Construct a response from a byte stream that was received from UDP.
        /// </summary>
        /// <param name="serializationStream"> A stream of bytes that was received by the search message before being deserialized.</param>
        /// <returns></returns>
        public static SearchResponse GetFromStream(Stream serializationStream)
        {
            // Rewinding is needed because the stream may arrive positioned at its end after being
            // written; without it ReadToEnd would return an empty payload and no params.
            serializationStream.Position = 0; // set stream back to beginning.

            SearchResponse searchResponse;

            // Both readers wrap the same stream and disposing either closes it, so the caller's
            // stream is unusable after this returns.
            using (StreamReader sr = new StreamReader(serializationStream))
            {
                using (BinaryReader reader = new BinaryReader(serializationStream))
                {
                    searchResponse = new SearchResponse();

                    string payload = sr.ReadToEnd();

                    // split a long string into its name/value pieces.
                    string[] allParams = payload.Split(new string[] { Common.SEARCH_MESSAGE_RESPONSE_SPLITTER },
                        StringSplitOptions.RemoveEmptyEntries);

                    char[] quoteAndEqualSplitter = new char[] { Common.SEARCH_MESSAGE_RESPONSE_QUOTE,
                        Common.SEARCH_MESSAGE_RESPONSE_EQUAL };

                    // An empty payload yields no pieces, giving a response with an empty Params
                    // dictionary rather than null.
                    foreach (string p in allParams)
                    {
                        // split a name/value pair on quotes and the equal sign.
                        string[] nameValuePair = p.Split(quoteAndEqualSplitter);

                        // Only the shape name="value" survives: splitting Model="DS558" on quote
                        // and equal gives "Model", "", "DS558". Pieces with no quotes, or with
                        // extra quotes or equal signs inside the value, give a different count and
                        // are dropped.
                        if (nameValuePair.Length == 3)
                        {
                            try
                            {
                                // Dictionary.Add throws on a repeated key, so the first value
                                // reported for a name wins and later duplicates are discarded.
                                searchResponse.Params.Add(nameValuePair[0], nameValuePair[2]);
                            }
                            catch
                            {
                                // likely the key is already here, so ignore it.
                            }
                        }
                    }
                }
            }

            return searchResponse;
        }
    }
}
