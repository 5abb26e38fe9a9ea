using System.IO;
using System.Text;

namespace SerialServerManager.Messages
{
    /// <summary>
    /// The search query every device listens for; only devices of this company and product family
    /// ("*" for any) answer.
    /// </summary>
    public class SearchRequest
    {
        public string CompanyName = PrivateLabel.TOKEN_ANY_COMPANY_NAME;
        public string ProductName = PrivateLabel.TOKEN_ANY_PRODUCT_FAMILY;

        public static void ToStream(Stream serializationStream, SearchRequest request)
        {
            byte[] data = Encoding.ASCII.GetBytes(string.Format(Common.SEARCH_MESSAGE_REQUEST, request.CompanyName, request.ProductName));
            serializationStream.Write(data, 0, data.Length);
            serializationStream.Position = 0;
        }
    }
}
