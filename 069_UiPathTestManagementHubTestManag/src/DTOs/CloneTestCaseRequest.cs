/*
 * Flags that choose which parts of a test case a clone copies: labels, documents and requirement
 * assignments, each false unless sent.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CloneTestCaseRequest
{
    [JsonProperty("labels")]
    public bool Labels { get; set; }

    [JsonProperty("documents")]
    public bool Documents { get; set; }

    [JsonProperty("assignmentToRequirements")]
    public bool AssignmentToRequirements { get; set; }
}
