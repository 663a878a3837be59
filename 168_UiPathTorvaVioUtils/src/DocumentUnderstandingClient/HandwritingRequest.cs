/*
 * JSON wrapper that sends the handwriting shreds as one array.
 */
using Newtonsoft.Json;

namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal class HandwritingRequest
    {
        [JsonProperty("shreds")]
        public ShredRequest[] Shreds { get; set; }
    }
}
