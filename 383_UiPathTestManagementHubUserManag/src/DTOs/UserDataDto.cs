/*
 * Holds a user's language and free-form JSON settings, keyed by the user's Guid; PatchUserData
 * patches target this type.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.DTOs
{
    public class UserDataDto
    {
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty]
        public string Language { get; set; }

        [JsonProperty]
        public JObject Settings { get; set; }
    }
}
