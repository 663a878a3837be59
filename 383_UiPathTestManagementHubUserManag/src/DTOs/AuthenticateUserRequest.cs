/*
 * Request body that carries only the user name to authenticate.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.DTOs
{
    public class AuthenticateUserRequest
    {
        [JsonProperty]
        public string Username { get; set; }
    }
}
