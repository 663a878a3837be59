/*
 * One handwriting item sent for recognition: a tag and an image string, both serialized as they
 * are.
 */
using Newtonsoft.Json;

namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal class ShredRequest
    {
        [JsonProperty("tag")]
        public string Tag { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }
    }
}
