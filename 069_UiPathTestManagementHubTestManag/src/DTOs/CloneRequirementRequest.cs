/*
 * Flags that choose which parts of a requirement a clone copies: labels, documents and test case
 * assignments, each false unless sent.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CloneRequirementRequest
{
    [JsonProperty("labels")]
    public bool Labels { get; set; }

    [JsonProperty("documents")]
    public bool Documents { get; set; }

    [JsonProperty("testCaseAssignments")]
    public bool TestCaseAssignments { get; set; }
}
