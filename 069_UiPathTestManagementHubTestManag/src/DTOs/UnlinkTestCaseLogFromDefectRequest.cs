/*
 * Request unlinking a defect from one test case log, which is picked out by test case, execution
 * and variation, with camelCase JSON names.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class UnlinkTestCaseLogFromDefectRequest
    {
        [JsonProperty("testCaseId")]
        public Guid TestCaseId { get; set; }

        [JsonProperty("testExecutionId")]
        public Guid TestExecutionId { get; set; }

        [JsonProperty("variationId")]
        public string VariationId { get; set; }

        [JsonProperty("defectId")]
        public Guid DefectId { get; set; }
    }
}
