/*
 * Minimal user reference that holds only the Guid and user name, under the keys "id" and
 * "userName".
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.DTOs
{
    public class UserInfoDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }
    }
}
