/*
 * Login body for Orchestrator, mapping user name or email, password and tenancy name to camelCase
 * JSON names.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class OrchestratorLoginModel
    {
        [JsonProperty("usernameOrEmailAddress")]
        public string UserNameOrEmailAddress { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("tenancyName")]
        public string TenancyName { get; set; }
    }
}
