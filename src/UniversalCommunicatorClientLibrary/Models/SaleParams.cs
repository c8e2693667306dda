/*
 * Receipt body of a sale: item lines and the cash and card amounts received, as whole numbers.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UniversalCommunicatorClientLibrary.Models
{
    public class SaleParams
    {
        [JsonProperty("items")]
        public List<SaleItem> Items { get; set; }

        [JsonProperty("receivedCash")]
        public long ReceivedCash { get; set; }

        [JsonProperty("receivedCard")]
        public long ReceivedCard { get; set; }
    }
}
