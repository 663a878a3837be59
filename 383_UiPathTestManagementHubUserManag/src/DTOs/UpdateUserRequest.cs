/*
 * Request body for changing a user's active, requested-access and admin flags; any key missing
 * from the JSON leaves that flag false.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.DTOs
{
    public class UpdateUserRequest
    {
        [JsonProperty("isActive")]
        public bool IsActive { get; set; }

        [JsonProperty("hasRequestedAccess")]
        public bool HasRequestedAccess { get; set; }

        [JsonProperty("isAdmin")]
        public bool IsAdmin { get; set; }
    }
}
