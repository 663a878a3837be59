using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    ///<summary>
    ///TestCaseCoverageResult is the dto that represents data serialized by TMH about coverage of Assertions in a test case
    ///</summary>
    public class TestCaseCoverageResult
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("testCaseExecutionId")]
        public long TestCaseExecutionId { get; set; }

        /// <summary>
        /// Written and read as the enum member name, not its number, so renaming an enum member
        /// changes the JSON.
        /// </summary>
        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public TestExecutionStatus Status { get; set; }

        /// <summary>
        /// Stored as a double; the code does not limit or scale the range.
        /// </summary>
        [JsonProperty("coveragePercentage")]
        public double CoveragePercentage { get; set; }
    }
}
