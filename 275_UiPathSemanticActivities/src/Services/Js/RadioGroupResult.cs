/*
 * Json.NET shape of detectRadioGroup's reply: the group's label and its items, read from "label"
 * and "items".
 */
using Newtonsoft.Json;

namespace UiPath.Semantic.Activities.Services.Js
{
    internal class RadioGroupResult
	{
        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("items")]
        public RadioGroupResultItem[] Items { get; set; }
	}
}
