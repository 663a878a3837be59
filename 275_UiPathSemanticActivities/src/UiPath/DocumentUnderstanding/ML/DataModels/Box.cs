/*
 * A box's description text and its bounding polygon, both read from JSON.
 */
using Newtonsoft.Json;

namespace UiPath.DocumentUnderstanding.ML.DataModels
{
    internal class Box
    {
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("boundingPoly")]
        public BoundingPoly BoundingPoly { get; set; }
    }
}
