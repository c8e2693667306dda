/*
 * Sale reply: the base error fields plus the receipt data read from info.
 */
using Newtonsoft.Json;

namespace UniversalCommunicatorClientLibrary.Models
{
    public class SaleResponse : Response
    {
        [JsonProperty("info")]
        public SaleResponseInfo SaleResponseInfo { get; set; }
        public string QrPath { get; set; }
        public string VirtualNumber { get; set; }
    }
}
