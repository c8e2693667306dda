/*
 * A sale request that also sends the refunded receipt as refundInfo.
 */
using Newtonsoft.Json;

namespace UniversalCommunicatorClientLibrary.Models
{
    public class RefundSaleRequest : SaleRequest
    {
        [JsonProperty("refundInfo")]
        public RefundInformation Information { get; set; }
    }
}
