/*
 * One receipt line of a sale, sent inside SaleParams.Items. The JsonProperty strings fix the wire
 * names, so renaming a C# property leaves the JSON unchanged, while editing a string changes it.
 */
using Newtonsoft.Json;

namespace UniversalCommunicatorClientLibrary.Models
{
    public class SaleItem
    {
        [JsonProperty("discount")]
        public long Discount { get; set; }

        [JsonProperty("price")]
        public long Price { get; set; }

        [JsonProperty("barcode")]
        public string Barcode { get; set; }

        [JsonProperty("amount")]
        public int Amount { get; set; }

        [JsonProperty("vatPercent")]
        public int VatPercent { get; set; }

        /// <summary>
        /// Vat is the only fractional field; prices, discounts, units and other amounts are whole
        /// numbers in long.
        /// </summary>
        [JsonProperty("vat")]
        public decimal Vat { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("classCode")]
        public string ClassCode { get; set; }

        [JsonProperty("packageCode")]
        public string PackageCode { get; set; }

        [JsonProperty("units")]
        public long Units { get; set; }
        [JsonProperty("commissionTIN")]
        public string CommissionTIN { get; set; }

        [JsonProperty("other")]
        public long Other { get; set; }

        [JsonProperty("ownerType")]
        public int OwnerType { get; set; }
    }
}
