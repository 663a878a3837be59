/*
 * Transfer shape for an LLM activity, with camelCase JSON keys.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.AISolutions.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.DTOs;

public class LlmActivityDto
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("objectId")]
    public Guid ObjectId { get; set; }

    /// <summary>
    /// StringEnumConverter writes enum names instead of numbers and reads them back by name.
    /// Because of this, renaming an enum member changes the JSON this type produces and accepts.
    /// </summary>
    [JsonProperty("objectType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ObjectType ObjectType { get; set; }

    [JsonProperty("activityStatus")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ActivityStatus ActivityStatus { get; set; }

    /// <summary>
    /// Response holds the stored result text, which may be null.
    /// </summary>
    [JsonProperty("response")]
    public string Response { get; set; }
}
