/*
 * Service reply: optional handwriting results and a Base64 signature over the request nonce, which
 * the authenticator checks.
 */
using Newtonsoft.Json;

namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal class DUResponse
    {
        [JsonProperty("handwriting")]
        public HandwritingResponse Handwriting { get; set; }

        [JsonProperty("signature")]
        public string Signature { get; set; }
    }
}
