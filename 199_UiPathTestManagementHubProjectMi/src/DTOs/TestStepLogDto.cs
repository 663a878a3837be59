/*
 * Records the outcome of one test step within a test case log: a Result enum written by name
 * through StringEnumConverter, error and attachment flags, and the step's order, action,
 * description, expected result and clipboard data. Keys and short strings share the MaxLength 255
 * plus TrimPropertyValueConverter pair, while Comment and Description have no limit.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.JsonConverters;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn]
public class TestStepLogDto: BaseDto
{
    [IntroducedIn]
    [JsonProperty("id")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string Id { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("result")]
    [JsonConverter(typeof(StringEnumConverter))]
    public Result Result { get; set; }

    [IntroducedIn]
    [JsonProperty("comment")]
    public string? Comment { get; set; }

    [IntroducedIn]
    [JsonProperty("hasError")]
    public bool HasError { get; set; }

    [IntroducedIn]
    [JsonProperty("testCaseLogId")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string TestCaseLogId { get; set; } = string.Empty;

    /// <summary>
    /// TestStepId defaults to null, so a log entry can be read without a step key, whereas
    /// TestCaseLogId defaults to "".
    /// </summary>
    [IntroducedIn]
    [JsonProperty("testStepId")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string? TestStepId { get; set; } = null;

    /// <summary>
    /// OrderNo is an int? initialised to 0, so a missing "orderNo" key leaves 0 while an explicit
    /// JSON null sets null, unlike TestStepDto.OrderNo, which cannot hold null.
    /// </summary>
    [IntroducedIn]
    [JsonProperty("orderNo")]
    public int? OrderNo { get; set; } = 0;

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

    [IntroducedIn]
    [JsonProperty("hasAttachment")]
    public bool HasAttachment { get; set; }

    [IntroducedIn]
    [JsonProperty("clipboardData")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string ClipboardData { get; set; } = string.Empty;
}
