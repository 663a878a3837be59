/*
 * A test case log with its parent test execution embedded under testExecution.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestCaseLogWithTestExecutionDto : TestCaseLogDto
    {
        [JsonProperty("testExecution")]
        public TestExecutionDto TestExecution { get; set; }
    }
}
