/*
 * Carries one test case log entry for Newtonsoft: an outcome, an error flag, optional start and
 * end times, and string keys named after the Id fields of the test case, execution and related
 * records. Key strings share the MaxLength 255 plus TrimPropertyValueConverter pair. Nullable
 * strings and DateTime? fields stay null when their JSON key is absent, while the non-nullable
 * strings default to "".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.JsonConverters;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn]
public class TestCaseLogDto : BaseDto
{
    [IntroducedIn]
    [JsonProperty("id")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// When the key is absent from the JSON, HasError keeps the bool default of false.
    /// </summary>
    [IntroducedIn]
    [JsonProperty("hasError")]
    public bool HasError { get; set; }

    /// <summary>
    /// Nullable, so a missing timestamp stays null instead of becoming DateTime.MinValue; the same
    /// holds for ExecutionEnd.
    /// </summary>
    [IntroducedIn]
    [JsonProperty("executionStart")]
    public DateTime? ExecutionStart { get; set; }

    [IntroducedIn]
    [JsonProperty("executionEnd")]
    public DateTime? ExecutionEnd { get; set; }

    /// <summary>
    /// ExecutedBy, DetailsLink, DefectId and AutomationId are nullable with no initializer, so code
    /// reading them must handle null, while TestCaseId, TestExecutionId, VariationId,
    /// TestCaseVersion and TestExecutionIdExt default to "".
    /// </summary>
    [IntroducedIn]
    [JsonProperty("executedBy")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string? ExecutedBy { get; set; }

    [IntroducedIn]
    [JsonProperty("detailsLink")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string? DetailsLink { get; set; }

    [IntroducedIn]
    [JsonProperty("testCaseId")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string TestCaseId { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("testExecutionId")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string TestExecutionId { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("variationId")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string VariationId { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("testCaseVersion")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string TestCaseVersion { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("defectId")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string? DefectId { get; set; }

    [IntroducedIn]
    [JsonProperty("automationId")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string? AutomationId { get; set; }

    [IntroducedIn]
    [JsonProperty("testExecutionIdExt")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string TestExecutionIdExt { get; set; } = string.Empty;

    /// <summary>
    /// StringEnumConverter writes Result as its enum member name rather than its number; with no
    /// initializer, a missing "result" key leaves the enum's zero value.
    /// </summary>
    [IntroducedIn]
    [JsonProperty("result")]
    [JsonConverter(typeof(StringEnumConverter))]
    public Result Result { get; set; }
}
