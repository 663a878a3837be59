/*
 * Describes one defect with its id, external key and link, name, description, priority, status and
 * sync state. Every string except the description is capped at 255 characters by validation, and a
 * converter is given the same limit. All strings start empty rather than null, so fields absent
 * from the JSON read as empty.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.JsonConverters;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn("1.0.0")]
public class DefectDto : BaseDto
{
    [IntroducedIn("1.0.0")]
    [JsonProperty("id")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string Id { get; set; } = string.Empty;

    [IntroducedIn("1.0.0")]
    [JsonProperty("externalKey")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string ExternalKey { get; set; } = string.Empty;

    [IntroducedIn("1.0.0")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    [JsonProperty("externalLink")]
    public string ExternalLink { get; set; } = string.Empty;

    /// <summary>
    /// Unlike the other strings here, the description has no length cap and no converter.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("description")]
    public string Description { get; set; } = string.Empty;

    [IntroducedIn("1.0.0")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    [JsonProperty("name")]
    public string Name { get; set; } = string.Empty;

    [IntroducedIn("1.0.0")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    [JsonProperty("priority")]
    public string Priority { get; set; } = string.Empty;

    [IntroducedIn("1.0.0")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    [JsonProperty("status")]
    public string Status { get; set; } = string.Empty;

    /// <summary>
    /// Has no StringEnumConverter, so Newtonsoft's default writes it as a number, and absent input
    /// leaves it Connected.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("syncStatus")]
    public SyncStatus SyncStatus { get; set; } = SyncStatus.Connected;
}
