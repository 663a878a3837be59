/*
 * Describes one label on an object given by its type and id, with a name, a description and a flag
 * for system labels. Unlike CustomFieldValueDto, these strings have no default, so fields absent
 * from the JSON stay null.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.JsonConverters;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn("1.0.0")]
public class ObjectLabelDto : BaseDto
{
    [IntroducedIn("1.0.0")]
    [JsonProperty("objectId")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string ObjectId { get; set; }

    [IntroducedIn("1.0.0")]
    [JsonProperty("name")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string Name { get; set; }

    /// <summary>
    /// The description has no length cap and no converter.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("description")]
    public string Description { get; set; }

    [IntroducedIn("1.0.0")]
    [JsonProperty("systemLabel")]
    public bool SystemLabel { get; set; }

    [IntroducedIn("1.0.0")]
    [JsonProperty("objectType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ObjectType ObjectType { get; set; }
}
