/*
 * The top-level server reply; with opt-in serialization, only fields, pages, saved_payload_id and
 * the inherited api_version are read.
 */
using Newtonsoft.Json;

namespace UiPath.DocumentUnderstanding.ML.DataModels
{
    [JsonObject(MemberSerialization.OptIn)]
    internal class Response : BaseServerResponse
    {
        [JsonProperty("fields")]
        public Fields Fields { get; set; }
        [JsonProperty("pages")]
        public Page[] Pages { get; set; }
        [JsonProperty("saved_payload_id")]
        public string SavedPayloadId { get; set; }
    }
}
