/*
 * One polygon point, with x and y read from JSON as doubles.
 */
using Newtonsoft.Json;

namespace UiPath.DocumentUnderstanding.ML.DataModels
{
    internal class Vertex
    {
        [JsonProperty("x")]
        public double X { get; set; }

        [JsonProperty("y")]
        public double Y { get; set; }
    }
}
