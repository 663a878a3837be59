/*
 * JSON wrapper that receives the per-shred handwriting results as one array.
 */
using Newtonsoft.Json;

namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal class HandwritingResponse
    {
        [JsonProperty("shred_responses")]
        public ShredResponse[] ShredResponses { get; set; }
    }
}
