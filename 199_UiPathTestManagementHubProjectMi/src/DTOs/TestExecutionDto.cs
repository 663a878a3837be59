/*
 * Describes one test execution for Newtonsoft: name and text fields, three optional timestamps, an
 * optional test set key and three enums. Each enum uses StringEnumConverter, so it is written as
 * its member name rather than a number. Id, Name, SourceDetails and TestSetId carry MaxLength 255
 * with a matching TrimPropertyValueConverter, while Description has no limit.
 */
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.JsonConverters;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Enums;
using System.ComponentModel.DataAnnotations;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn]
public class TestExecutionDto : BaseDto
{
    [IntroducedIn]
    [JsonProperty("id")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string Id { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("name")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string Name { get; set; } = string.Empty;

    [IntroducedIn]
    [JsonProperty("description")]
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// ExecutionStart, ExecutionFinished and ReportingDate are nullable, so an absent key leaves
    /// null rather than DateTime.MinValue.
    /// </summary>
    [IntroducedIn]
    [JsonProperty("executionStart")]
    public DateTime? ExecutionStart { get; set; }

    [IntroducedIn]
    [JsonProperty("executionFinished")]
    public DateTime? ExecutionFinished { get; set; }

    [IntroducedIn]
    [JsonProperty("reportingDate")]
    public DateTime? ReportingDate { get; set; }

    [IntroducedIn]
    [JsonProperty("sourceDetails")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string SourceDetails { get; set; } = string.Empty;

    /// <summary>
    /// TestSetId is nullable with no initializer, so an execution without a "testSetId" key reads
    /// as null, while the other strings read as "".
    /// </summary>
    [IntroducedIn]
    [JsonProperty("testSetId")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string? TestSetId { get; set; }

    /// <summary>
    /// With no initializer, a missing "source", "status" or "executionType" key leaves each enum at
    /// its zero value.
    /// </summary>
    [IntroducedIn]
    [JsonProperty("source")]
    [JsonConverter(typeof(StringEnumConverter))]
    public Source Source { get; set; }

    [IntroducedIn]
    [JsonProperty("status")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TestExecutionStatus Status { get; set; }

    [IntroducedIn]
    [JsonProperty("executionType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ExecutionType ExecutionType { get; set; }


}
