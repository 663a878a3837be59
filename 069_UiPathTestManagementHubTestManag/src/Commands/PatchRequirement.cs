/*
 * Command carrying a JSON Patch document against RequirementDto for the requirement with the given
 * id, under the JSON keys id and patch.
 */
using System;
using Microsoft.AspNetCore.JsonPatch;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class PatchRequirement : CommandBase
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("patch")]
    public JsonPatchDocument<RequirementDto> Patch { get; set; }
}
