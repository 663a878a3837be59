/*
 * Links a new test case log to its test case and execution, adding the test case version and an
 * external execution id kept as a string.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CreateTestCaseLogRequest
{
    [JsonProperty("testCaseId")]
    public Guid TestCaseId { get; set; }
    
    [JsonProperty("testExecutionId")]
    public Guid TestExecutionId { get; set; }

    [JsonProperty("testCaseVersion")]
    public string TestCaseVersion { get; set; }

    [JsonProperty("externalTestExecutionId")]
    public string ExternalTestExecutionId { get; set; }
}
