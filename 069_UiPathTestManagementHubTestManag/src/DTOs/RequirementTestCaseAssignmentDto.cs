/*
 * Links one test case to one requirement by their ids.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class RequirementTestCaseAssignmentDto
{
    [JsonProperty("testCaseId")]
    public Guid TestCaseId { get; set; }
    
    [JsonProperty("requirementId")]
    public Guid RequirementId { get; set; }
}
