/*
 * One table cell: its value, raw value, a confidence as a float, page and boxes, each bound to a
 * JSON name.
 */
using Newtonsoft.Json;

namespace UiPath.DocumentUnderstanding.ML.DataModels
{
    internal class ItemData
    {
        [JsonProperty("value")]
        public string Value { get; set; }
        [JsonProperty("value_raw")]
        public string UnformattedValue { get; set; }
        [JsonProperty("confidence")]
        public float Confidence { get; set; }
        [JsonProperty("page")]
        public int Page { get; set; }
        [JsonProperty("boxes")]
        public Box[] Boxes { get; set; }
    }
}
