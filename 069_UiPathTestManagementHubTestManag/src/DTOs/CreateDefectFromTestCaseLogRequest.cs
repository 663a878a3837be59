/*
 * Carries the identifiers for raising a defect from one test case log: the execution, the test
 * case, the variation and a link to the log.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CreateDefectFromTestCaseLogRequest
{
    [JsonProperty("testExecutionId")]
    public Guid TestExecutionId { get; set; }
    
    [JsonProperty("testCaseId")]
    public Guid TestCaseId { get; set; }
    
    [JsonProperty("variationId")]
    public string VariationId { get; set; }
    
    [JsonProperty("linkToTestCaseLog")]
    public string LinkToTestCaseLog { get; set; }
}
