/*
 * Holds a token for an application; Id and Token keep their own names in JSON, while the name uses
 * the snake_case "application_name" key.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.DTOs
{
    public class ApplicationTokenDto
    {
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty]
        public string Token { get; set; }

        [JsonProperty("application_name")]
        public string ApplicationName { get; set; }
    }
}
