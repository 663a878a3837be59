/*
 * Describes a custom field defined in a project for one object type, with its name, description,
 * default value and value hints.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Enums;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CustomFieldDefinitionDto
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("defaultValue")]
    public string DefaultValue { get; set; }

    [JsonProperty("valueHints")]
    public string ValueHints { get; set; }

    /// <summary>
    /// StringEnumConverter writes the type by its enum name. CustomFieldValueDto carries the same
    /// enum without this attribute, so its format there depends on the serializer settings.
    /// </summary>
    [JsonProperty("objectType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ObjectType ObjectType { get; set; }
}
