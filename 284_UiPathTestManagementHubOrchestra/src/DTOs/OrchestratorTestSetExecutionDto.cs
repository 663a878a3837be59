/*
 * Test set execution as read from PascalCase JSON, carrying identity, timing, status, trigger and
 * coverage data plus the nested test set and attachments. TestSetExecutionDto.HasChanged compares
 * a stored execution against this shape field by field.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class OrchestratorTestSetExecutionDto
    {
        [JsonProperty("Id")]
        public long Id { get; set; }
        [JsonProperty("Name")]
        public string Name { get; set; }
        [JsonProperty("BatchExecutionKey")]
        public Guid BatchExecutionKey { get; set; }
        /// <summary>
        /// Bound to OrganizationUnitId in JSON.
        /// </summary>
        [JsonProperty("OrganizationUnitId")]
        public long FolderId { get; set; }
        [JsonProperty("TestSetId")]
        public long TestSetId { get; set; }
        /// <summary>
        /// May be null when the JSON omits it; TestSetExecutionDto.HasChanged checks for null
        /// before reading its Key.
        /// </summary>
        [JsonProperty("TestSet")]
        public OrchestratorTestSetDto TestSet { get; set; }
        [JsonProperty("CreationTime")]
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Nullable, so an absent or null StartTime or EndTime stays null instead of becoming
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("StartTime")]
        public DateTime? StartTime { get; set; }
        [JsonProperty("EndTime")]
        public DateTime? EndTime { get; set; }
        [JsonProperty("Status")]
        public TestExecutionStatus Status { get; set; }
        [JsonProperty("TriggerType")]
        public ExecutionTriggerType TriggerType { get; set; }
        [JsonProperty("RunId")]
        public int RunId { get; set; }
        [JsonProperty("CoverageStatus")]
        public CoverageStatus CoverageStatus { get; set; }
        [JsonProperty("Attachments")]
        public IEnumerable<TestSetExecutionAttachmentDto> Attachments { get; set; }
    }
}
