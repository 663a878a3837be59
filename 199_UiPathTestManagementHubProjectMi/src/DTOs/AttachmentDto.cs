/*
 * Describes one attachment record in a migration package: the owning object's id and type, the
 * file name and size, and the storage source. Both strings are capped at 255 characters by
 * validation, and each one's JSON converter is given the same limit. The two enums are written and
 * read by name rather than by number.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.JsonConverters;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn("1.0.0")]
public class AttachmentDto : BaseDto
{
    [IntroducedIn("1.0.0")]
    [JsonProperty("objectId")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string ObjectId { get; set; }

    [IntroducedIn("1.0.0")]
    [JsonProperty("fileName")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string FileName { get; set; }

    [IntroducedIn("1.0.0")]
    [JsonProperty("fileSize")]
    public long FileSize { get; set; }

    [IntroducedIn("1.0.0")]
    [JsonProperty("objectType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ObjectType ObjectType { get; set; }

    /// <summary>
    /// Starts as LocalStorageProvider, so JSON that omits source leaves this value in place.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("source")]
    [JsonConverter(typeof(StringEnumConverter))]
    public AttachmentSource Source { get; set; } = AttachmentSource.LocalStorageProvider;
}
