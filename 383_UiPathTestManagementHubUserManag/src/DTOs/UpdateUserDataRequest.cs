/*
 * Request body that sets a user's language and free-form JSON settings object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.DTOs
{
    public class UpdateUserDataRequest
    {
        [JsonProperty]
        public string Language { get; set; }

        [JsonProperty]
        public JObject Settings { get; set; }
    }
}
