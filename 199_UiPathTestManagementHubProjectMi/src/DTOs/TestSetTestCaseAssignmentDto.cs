/*
 * Links a test set to a test case through two nullable string keys, each with MaxLength 255 and a
 * matching TrimPropertyValueConverter; either key stays null when it is absent from the JSON.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.JsonConverters;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn]
public class TestSetTestCaseAssignmentDto : BaseDto
{
    [IntroducedIn]
    [JsonProperty("testSetId")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string? TestSetId { get; set; }

    [IntroducedIn]
    [JsonProperty("testCaseId")]
    [MaxLength(255)]
    [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
    public string? TestCaseId { get; set; }

}
