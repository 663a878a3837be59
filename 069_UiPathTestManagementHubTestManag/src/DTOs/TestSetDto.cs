/*
 * Test set DTO that adds project, key, version, test case count, source details, external id and a
 * coverage flag to the BaseDto fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class TestSetDto : BaseDto
{
    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    [JsonProperty("objKey")]
    public string ObjKey { get; set; }

    [JsonProperty("version")]
    public string Version { get; set; }

    [JsonProperty("numberOfTestCases")]
    public int NumberOfTestCases { get; set; }

    [JsonProperty("sourceDetails")]
    public string SourceDetails { get; set; }

    [JsonProperty("externalTestSetId")]
    public Guid? ExternalTestSetId { get; set; }

    /// <summary>
    /// Nullable, so coverage can be left unstated.
    /// </summary>
    [JsonProperty("enableCoverage")]
    public bool? EnableCoverage { get; set; }

    /// <summary>
    /// Written as the enum name through StringEnumConverter, and TestManager when not set.
    /// </summary>
    [JsonProperty("source")]
    [JsonConverter(typeof(StringEnumConverter))]
    public Source Source { get; set; } = Source.TestManager;
}
