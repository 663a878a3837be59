/*
 * One extracted value: the formatted and raw text, a confidence kept as a string, boxes and a page
 * number, each bound to a JSON name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.DocumentUnderstanding.ML.DataModels
{
    internal class Field
    {
        [JsonProperty("value")]
        public string Value { get; set; }
        [JsonProperty("value_raw")]
        public string UnformattedValue { get; set; }
        [JsonProperty("confidence")]
        public string Confidence { get; set; }
        [JsonProperty("boxes")]
        public List<Box> Boxes { get; set; }
        [JsonProperty("page")]
        public int Page { get; set; }
    }
}
