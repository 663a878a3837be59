/*
 * Error body of an Orchestrator REST call, read from errorCode and message; it is a plain class,
 * not an Exception.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Exceptions
{
    public class OrchestratorRestCallException
    {
        [JsonProperty("errorCode")]
        public OrchestratorErrorCodes ErrorCode { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
