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
        public string CompanyName;
        public string ProductName;

        public static void ToStream(Stream serializationStream, SearchRequest request)
        {
            byte[] data = Encoding.ASCII.GetBytes(string.Format(Common.SEARCH_MESSAGE_REQUEST, request.CompanyName, request.ProductName));
            serializationStream.Write(data, 0, data.Length);
            serializationStream.Position = 0;
        }
    }
}
