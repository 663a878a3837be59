/*
 * Adds a single label string, under the key label, to every field of TestCaseLogDto.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestCaseLogByTestCaseLabelDto : TestCaseLogDto
    {
        [JsonProperty("label")]
        public string Label { get; set; }
    }
}
