/*
 * Holds an untyped value read from the "binaryStream" JSON field.
 */
using Newtonsoft.Json;

namespace UiPath.Orchestrator.AiFabric.Model
{
    public class Blob
    {
        [JsonProperty(PropertyName = "binaryStream")]
        public object BinaryStream { get; set; }
    }
}
