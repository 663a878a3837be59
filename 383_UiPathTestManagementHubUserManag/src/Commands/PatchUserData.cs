/*
 * Command that applies a JSON Patch document to the UserDataDto, language and settings, of the
 * given Guid, serialized under the lowercase keys "id" and "patch".
 */
using System;
using Microsoft.AspNetCore.JsonPatch;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Commands
{
    public class PatchUserData : CommandBase
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("patch")]
        public JsonPatchDocument<UserDataDto> Patch { get; set; }
    }
}
