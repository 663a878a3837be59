// The payloads of the hub's ServiceNow API client, written from the connector's calls.
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.ServiceNow.Api.Abstractions.DTOs;

/// <summary>A record ServiceNow created, by its sys_id.</summary>
public class ResultDto
{
    [JsonProperty("sys_id")]
    public string SysId { get; set; }

    /// <summary>The record's number as ServiceNow shows it (DFCT0010001).</summary>
    [JsonProperty("number")]
    public string DisplayValue { get; set; }
}

/// <summary>A defect to open in the rm_defect table; LinkedItems holds comma-joined requirement sys_ids.</summary>
public class CreateDefectDto
{
    [JsonProperty("short_description")]
    public string Name { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("linked_items")]
    public string LinkedItems { get; set; }
}

/// <summary>One test result of a batch; CorrelationId comes back on its response.</summary>
public class TestResultDto
{
    [JsonProperty("test_case")]
    public string TestCaseSysId { get; set; }

    [JsonProperty("result")]
    public string Result { get; set; }

    [JsonProperty("comments")]
    public string Comments { get; set; }

    [JsonProperty("correlation_id")]
    public string CorrelationId { get; set; }
}

/// <summary>The outcome of one test result of a batch.</summary>
public class TestResultResponseDto
{
    [JsonProperty("correlation_id")]
    public string CorrelationId { get; set; }

    [JsonProperty("sys_id")]
    public string TestResultSysId { get; set; }

    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("error")]
    public string Error { get; set; }

    public bool IsSuccess() => string.IsNullOrEmpty(Error) && !string.Equals(Status, "failure", StringComparison.OrdinalIgnoreCase);
}

/// <summary>A pushed batch: the run it opened and the outcome of each result.</summary>
public class TestResultsResponseDto
{
    [JsonProperty("run_sys_id")]
    public string RunSysId { get; set; }

    [JsonProperty("test_result")]
    public TestResultResponseDto[] TestResult { get; set; } = Array.Empty<TestResultResponseDto>();
}
