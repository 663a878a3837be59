/*
 * One radio option from that reply: its label and whether "isSelected" marks it as chosen.
 */
using Newtonsoft.Json;

namespace UiPath.Semantic.Activities.Services.Js
{
    internal class RadioGroupResultItem
	{
        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("isSelected")]
        public bool IsSelected { get; set; }
	}
}
