/*
 * Holds one element's string, which Json.NET maps from the JSON "value" key.
 */
using Newtonsoft.Json;

namespace UiPath.Semantic.Activities.Services.Js
{
    internal class CoupaElementProperties
    {
        [JsonProperty("value")]
        public string Value { get; set; }
	}
}
