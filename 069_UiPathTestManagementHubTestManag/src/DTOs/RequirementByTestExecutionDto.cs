/*
 * Requirement data extended with one execution's id, its result, a test case count and the test
 * case logs it includes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class RequirementByTestExecutionDto : RequirementDto
{
    /// <summary>
    /// The logs are serialized as testCaseExecutionLogs, not under the property's own name.
    /// </summary>
    [JsonProperty("testCaseExecutionLogs")]
    public IEnumerable<TestCaseLogWithTestCaseDto> TestCaseLogs { get; set; }
    
    [JsonProperty("executionResult")] 
    public TestExecutionResult ExecutionResult { get; set; }

    [JsonProperty("testCaseCount")]
    public int TestCaseCount { get; set; }
    
    [JsonProperty("testExecutionId")]
    public Guid TestExecutionId { get; set; }
}
