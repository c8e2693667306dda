using System.Net.Http;

namespace Clients.General.HttpClient.Models
{
    public class Request
    {
        public HttpMethod Method { get; set; }
        public ContentType ContentType { get; set; }
        /// <summary>
        /// Sent only when ContentType is Json, which is also the default.
        /// </summary>
        public object Body { get; set; }
        /// <summary>
        /// Адрес запроса: полный или относительно BaseUrl
        /// </summary>
        public string Path { get; set; }
    }
}
