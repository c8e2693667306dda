/*
 * Receipt identifiers and received amounts from a sale, handed to callers by Sale and
 * SaleWithException; DateTime is kept as a string, not parsed.
 */
using System;

namespace UniversalCommunicatorClientLibrary.Models
{
    public class SaleResponseInfo
    {
        public string TerminalId { get; set; }
        public string ReceiptSeq { get; set; }
        public string FiscalSign { get; set; }
        public string QrCodeURL { get; set; }
        public string DateTime { get; set; }
        public bool IsChequeSaved { get; set; }
        public long ReceivedCash { get; set; }
        public long ReceivedCard { get; set; }
    }
}
