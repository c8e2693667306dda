/*
 * Identifies the receipt being refunded by the same four values SaleResponseInfo returns from a
 * sale, written under camelCase JSON names.
 */
using Newtonsoft.Json;

namespace UniversalCommunicatorClientLibrary.Models
{
    public class RefundInformation
    {
        [JsonProperty("terminalId")]
        public string TerminalId { get; set; }

        [JsonProperty("receiptSeq")]
        public string ReceiptSeq { get; set; }

        [JsonProperty("dateTime")]
        public string DateTime { get; set; }

        [JsonProperty("fiscalSign")]
        public string FiscalSign { get; set; }
    }
}
