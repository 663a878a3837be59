using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

/// <summary>
/// A test run of one test case version inside its parent (a test suite).
/// </summary>
public class TestRunDto
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("parentId")] public int ParentId { get; set; }

    [JsonProperty("name")] public string Name { get; set; }

    [JsonProperty("test_case")] public TestCaseDto TestCase { get; set; }
}
