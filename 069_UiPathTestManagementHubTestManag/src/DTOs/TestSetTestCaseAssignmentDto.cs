/*
 * Pairs a test case id with a test set id for one assignment.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class TestSetTestCaseAssignmentDto
{
    [JsonProperty("testCaseId")]
    public Guid TestCaseId { get; set; }

    [JsonProperty("requirementId")]
    public Guid TestSetId { get; set; }
}
