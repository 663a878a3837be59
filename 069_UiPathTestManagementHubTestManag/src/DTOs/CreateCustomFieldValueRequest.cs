/*
 * Sets a named custom field's value on one object, identified by its ID and object type; the value
 * travels as a string.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public sealed class CreateCustomFieldValueRequest
{
    [JsonProperty("value")]
    public string Value { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("objectId")]
    public Guid ObjectId { get; set; }

    [JsonProperty("objectType")]
    public ObjectType ObjectType { get; set; }
}
