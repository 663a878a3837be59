/*
 * Holds one custom field's value for an object identified by its type and id. The name and id are
 * capped at 255 characters and the value at 1024, and each converter argument repeats its field's
 * limit.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.JsonConverters;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn("1.0.0")]
public class CustomFieldValueDto : BaseDto
{
    [IntroducedIn("1.0.0")]
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonProperty("objectType")]
    public ObjectType ObjectType { get; set; }

    /// <summary>
    /// These strings start empty rather than null, so a field missing from the JSON reads as an
    /// empty string.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("name")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string Name { get; set; } = string.Empty;

    [IntroducedIn("1.0.0")]
    [MaxLength(1024)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 1024)]
    [JsonProperty("value")]
    public string Value { get; set; } = string.Empty;

    [IntroducedIn("1.0.0")]
    [JsonProperty("objectId")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string ObjectId { get; set; } = string.Empty;
}
