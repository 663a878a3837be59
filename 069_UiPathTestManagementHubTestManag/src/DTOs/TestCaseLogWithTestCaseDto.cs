/*
 * A test case log with the full test case it ran embedded under testCase.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestCaseLogWithTestCaseDto : TestCaseLogDto
    {
        [JsonProperty("testCase")]
        public TestCaseDto TestCase { get; set; }
    }
}
