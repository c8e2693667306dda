using Newtonsoft.Json;

namespace UniversalCommunicatorClientLibrary.Models
{
    /// <summary>
    /// Base body of every call. The client always overwrites Token with the configured value.
    /// </summary>
    public class Request
    {
        [JsonProperty("token")]
        public string Token { get; set; }
        /// <summary>
        /// Допустимые значения:
        /// openZreport
        /// closeZreport
        /// sale
        /// refund
        /// checkStatus
        /// setCashNumber
        /// getVersion
        /// </summary>
        [JsonProperty("method")]
        public string Method { get; set; }
    }
}
