/*
 * A test case log bundled with its assertions, which serialize under the key assertions.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestCaseLogWithAssertionsDto : TestCaseLogDto
    {
        [JsonProperty("assertions")]
        public IEnumerable<TestCaseLogAssertionDto> Assertions { get; set; }
    }
}
