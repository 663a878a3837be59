/*
 * Holds one test set record for Newtonsoft, with identifier and name strings limited to 255
 * characters and every string defaulting to "".
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.JsonConverters;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using System.ComponentModel.DataAnnotations;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn]
public class TestSetDto : BaseDto
{
    [IntroducedIn]
    [JsonProperty("id")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string Id { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("version")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string Version { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("name")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string Name { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("description")]
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Source starts as Source.Manual, so a record without a "source" key reads as Manual. It has
    /// no StringEnumConverter attribute, so by default Newtonsoft writes it as a number, unlike
    /// Source on TestExecutionDto.
    /// </summary>
    [IntroducedIn]
    [JsonProperty("source")]
    public Source Source { get; set; } = Source.Manual;

    [IntroducedIn]
    [JsonProperty("externalTestSetId")]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string ExternalTestSetId { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("sourceDetails")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string SourceDetails { get; set; } = string.Empty;
}
