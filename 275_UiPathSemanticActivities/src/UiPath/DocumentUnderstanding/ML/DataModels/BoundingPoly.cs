/*
 * A polygon read from JSON as a list of vertices.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.DocumentUnderstanding.ML.DataModels
{
    internal class BoundingPoly
    {
        [JsonProperty("vertices")]
        public List<Vertex> Vertices { get; set; }
    }
}
