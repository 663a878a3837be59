/*
 * Describes one test step for Newtonsoft: its position, action type, description, expected result,
 * clipboard data and the key of its test case. Every string except Description carries MaxLength
 * 255 with a matching TrimPropertyValueConverter.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.JsonConverters;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn]
public class TestStepDto: BaseDto
{
    [IntroducedIn]
    [JsonProperty("id")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// OrderNo is a non-nullable int, so a missing key gives 0, and that cannot be told apart from
    /// a step explicitly numbered 0.
    /// </summary>
    [IntroducedIn]
    [JsonProperty("orderNo")]
    public int OrderNo { get; set; } = 0;

    [IntroducedIn]
    [JsonProperty("actionType")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string ActionType { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("description")]
    public string Description { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("expectedResult")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string ExpectedResult { get; set; } = string.Empty;

    /// <summary>
    /// TestCaseId is the only nullable string here, so when it is absent from the JSON it stays
    /// null rather than "".
    /// </summary>
    [IntroducedIn]
    [JsonProperty("testCaseId")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string? TestCaseId { get; set; }

    [IntroducedIn]
    [JsonProperty("clipboardData")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string ClipboardData { get; set; } = string.Empty;
}
