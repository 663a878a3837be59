/*
 * Command that applies a JSON Patch document to the UserDto of the user with the given Guid; both
 * fields serialize under the lowercase keys "id" and "patch".
 */
using System;
using Microsoft.AspNetCore.JsonPatch;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Commands
{
    public class PatchUser : CommandBase
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("patch")]
        public JsonPatchDocument<UserDto> Patch { get; set; }
    }
}
