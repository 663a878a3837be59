/*
 * Reports the outcome of one test case run: its result, an error flag, who ran it, a detail link
 * and per-step logs.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class FinishTestCaseExecutionRequest
{
    [JsonProperty("testCaseId")]
    public Guid TestCaseId { get; set; }
    
    /// <summary>
    /// The result is written as its enum name. StringEnumConverter still accepts integers when
    /// reading, by default.
    /// </summary>
    [JsonProperty("result")]
    [JsonConverter(typeof(StringEnumConverter))]
    public Result Result { get; set; }
    
    [JsonProperty("hasError")]
    public bool HasError { get; set; }
    
    [JsonProperty("executedBy")]
    public string ExecutedBy { get; set; }
    
    [JsonProperty("detailLink")]
    public string DetailLink { get; set; }
    
    [JsonProperty("testStepLogs")]
    public IEnumerable<TestStepLogDto> TestStepLogs{ get; set; }
}
