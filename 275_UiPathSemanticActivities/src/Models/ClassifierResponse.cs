/*
 * Carries a classifier reply read by Newtonsoft.Json from its type, doctype and doctype_llama2
 * fields, plus a settable Performance number.
 */
using Newtonsoft.Json;

namespace UiPath.Semantic.Activities.Models
{
    internal record ClassifierResponse()
    {
        [JsonProperty("type")]
        public string ComputerVisionType { get; init; }

        [JsonProperty("doctype")]
        public string DocType { get; init; }

        [JsonProperty("doctype_llama2")]
        public string DocTypeLLama2 { get; init; }

        public long Performance { get; set; }
    }
}
