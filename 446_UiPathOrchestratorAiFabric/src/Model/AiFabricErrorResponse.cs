/*
 * Deserialization target for an AI Fabric error body holding a numeric code and a message.
 */
using Newtonsoft.Json;

namespace UiPath.Orchestrator.AiFabric.Model
{
    public class AiFabricErrorResponse
    {
        [JsonProperty("respCode")]
        public int ResponseCode { get; set; }

        [JsonProperty("respMsg")]
        public string ResponseMessage { get; set; }

        /// <summary>
        /// Private and write-only, so a "message" JSON field is read into ResponseMessage but is
        /// never written back out.
        /// </summary>
        [JsonProperty("message")]
        private string Message { set => ResponseMessage = value; }
    }
}
