/*
 * Recognition result for one item: its tag, recognized text, confidence score and error message,
 * as deserialized from the service reply.
 */
using Newtonsoft.Json;

namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal class ShredResponse
    {
        [JsonProperty("tag")]
        public string Tag { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("confidence")]
        public float Confidence { get; set; }

        [JsonProperty("error_message")]
        public string ErrorMessage { get; set; }
    }
}
