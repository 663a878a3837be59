using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

/// <summary>
/// One execution result of a test run.
/// </summary>
public class TestLogDto
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("exe_start_date")] public DateTime ExeStartDate { get; set; }

    [JsonProperty("exe_end_date")] public DateTime ExeEndDate { get; set; }

    [JsonProperty("status")] public StatusDto Status { get; set; }

    [JsonProperty("test_case_version_id")] public int TestCaseVersionId { get; set; }

    [JsonProperty("note")] public string Note { get; set; }
}
