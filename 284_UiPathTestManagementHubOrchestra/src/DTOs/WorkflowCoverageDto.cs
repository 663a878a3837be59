using Newtonsoft.Json;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    ///<summary>
    ///WorkflowCoverageDto is the dto that represents data serialized by TMH about coverage of a workflow
    ///</summary>
    public class WorkflowCoverageDto
    {
        /// <summary>
        /// Coverage of one workflow, broken down per test case.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("testCaseCoverages")]
        public IEnumerable<TestCaseCoverageResult> TestCaseCoverages { get; set; }

        /// <summary>
        /// A double with no range enforced.
        /// </summary>
        [JsonProperty("coveragePercentage")]
        public double CoveragePercentage { get; set; }

        [JsonProperty("testSetExecutionId")]
        public long TestSetExecutionId { get; set; }
    }
}
