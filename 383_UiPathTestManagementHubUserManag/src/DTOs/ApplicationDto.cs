/*
 * Pairs an application's Guid and name, serialized under the snake_case keys "application_id" and
 * "application_name".
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.DTOs
{
    public class ApplicationDto
    {
        [JsonProperty("application_id")]
        public Guid ApplicationId { get; set; }

        [JsonProperty("application_name")]
        public string ApplicationName { get; set; }
    }
}
