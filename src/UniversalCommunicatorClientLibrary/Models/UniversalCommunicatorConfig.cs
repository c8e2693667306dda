/*
 * Connection settings: the Token stamped on every request, the Server gateway address, and flags,
 * with names for reading from both JSON and XML.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace UniversalCommunicatorClientLibrary.Models
{
    public sealed class UniversalCommutatorConfig
    {
        [JsonProperty("token")]
        [XmlElement]
        public string Token { get; set; }

        [JsonProperty("server")]
        [XmlElement]
        public string Server { get; set; }

        [JsonProperty("feature_flag")]
        [XmlElement]
        public bool FeatureFlag { get; set; }

        [JsonProperty("use_full_fiscal")]
        [XmlElement]
        public bool UseFullFiscal { get; set; }

        [JsonProperty("notfiscalsource")]
        [XmlElement]
        public string NotFiscalSource { get; set; }

        /// <summary>
        /// Builds a fresh instance on each access, so changing one does not alter later defaults;
        /// FeatureFlag starts off and UseFullFiscal on.
        /// </summary>
        public static UniversalCommutatorConfig Default => new UniversalCommutatorConfig()
        {
            Server = "http://fiscal-gateway.example:8347/uzpos",
            Token = "<YOUR_TOKEN>",
            NotFiscalSource = string.Empty,
            FeatureFlag = false,
            UseFullFiscal = true,
        };
    }
}
