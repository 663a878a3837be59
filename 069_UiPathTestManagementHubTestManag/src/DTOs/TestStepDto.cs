/*
 * Test step DTO holding its test case, its position through OrderNo, and its action type,
 * description, expected result and clipboard data.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class TestStepDto
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty("testCaseId")]
    public Guid TestCaseId { get; set; }

    [JsonProperty("orderNo")]
    public int OrderNo { get; set; }

    [JsonProperty("actionType")]
    public string ActionType { get; set; }

    [JsonProperty]
    public string Description { get; set; }

    [JsonProperty("expectedResult")]
    public string ExpectedResult { get; set; }
    [JsonProperty("clipboardData")]
    public string ClipboardData { get; set; }
}
