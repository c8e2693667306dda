/*
 * Body of a sale call: company, staff, printer size, receipt contents, extra info and pin pad
 * choice, on top of the Token and Method that Sale and Refund overwrite before sending.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;


namespace UniversalCommunicatorClientLibrary.Models
{
    public class SaleRequest : Request
    {
        /// <summary>
        /// Required only takes effect when a DataAnnotations Validator is run;
        /// UniversalCommunicatorClient sends requests without one.
        /// </summary>
        [JsonProperty("companyName")]
        [Required(ErrorMessage = "Необходимо указать название компании")]
        public string CompanyName { get; set; }

        [JsonProperty("companyAddress")]
        [Required(ErrorMessage = "Необходимо указать адрес компании")]
        public string CompanyAddress { get; set; }

        [JsonProperty("companyINN")]
        [Required(ErrorMessage = "Необходимо указать ИНН компании")]
        public string CompanyInn { get; set; }

        [JsonProperty("staffName")]
        public string StaffName { get; set; }

        [JsonProperty("printerSize")]
        public int? PrinterSize { get; set; }

        [JsonProperty("params")]
        public SaleParams SaleParams { get; set; }

        [JsonProperty("extraInfo")]
        public SaleExstraInfo ExtraInfo { get; set; }

        [JsonProperty("usePinPad")]
        public bool UsePinPad { get; set; }

        [JsonProperty("pinPadType")]
        public int PinPadType { get; set; }
    }
}
