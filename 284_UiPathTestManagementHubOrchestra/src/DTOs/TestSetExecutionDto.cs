/*
 * Stored test set execution, serialized in camelCase except for Id. It keeps some flags out of
 * JSON and offers a HasChanged check against an OrchestratorTestSetExecutionDto.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestSetExecutionDto
    {
        [JsonProperty("Id")]
        public Guid Id { get; set; }
        /// <summary>
        /// HasChanged compares this with the Orchestrator execution's Id, while Id here is a
        /// separate GUID.
        /// </summary>
        [JsonProperty("testSetExecutionId")]
        public long TestSetExecutionId { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("batchExecutionKey")]
        public Guid BatchExecutionKey { get; set; }
        [JsonProperty("folderId")]
        public Guid FolderId { get; set; }
        [JsonProperty("testSetId")]
        public long TestSetId { get; set; }
        [JsonProperty("testSetKey")]
        public Guid? TestSetKey { get; set; }
        [JsonProperty("startTime")]
        public DateTime? StartTime { get; set; }
        [JsonProperty("endTime")]
        public DateTime? EndTime { get; set; }
        [JsonProperty("status")]
        public TestExecutionStatus Status { get; set; }
        /// <summary>
        /// Version, SynchronizationComplete and IsReExecutionRunning are never written to or read
        /// from JSON.
        /// </summary>
        [JsonIgnore]
        public byte[] Version { get; set; }
        [JsonIgnore]
        public bool SynchronizationComplete { get; set; }
        [JsonIgnore]
        public bool IsReExecutionRunning { get; set; }
        [JsonProperty("triggerType")]
        public ExecutionTriggerType TriggerType { get; set; }

        public bool HasChanged(OrchestratorTestSetExecutionDto testSetExecution)
        {
            // Any differing field returns true. The last clause also flags a stored record with no
            // TestSetKey once the Orchestrator test set has a non-default key: TestSetKey null
            // with TestSet.Key set gives true even if everything else matches. FolderId is not
            // compared.
            return TestSetExecutionId != testSetExecution.Id ||
                Name != testSetExecution.Name ||
                BatchExecutionKey != testSetExecution.BatchExecutionKey ||
                TestSetId != testSetExecution.TestSetId ||
                StartTime != testSetExecution.StartTime ||
                EndTime != testSetExecution.EndTime ||
                Status != testSetExecution.Status ||
                TriggerType != testSetExecution.TriggerType ||
                (testSetExecution.TestSet != null && testSetExecution.TestSet.Key != default && TestSetKey == null);
        }
    }
}
