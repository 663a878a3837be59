/*
 * Tracks a synchronization task tied to one test-set execution within a tenant, with its own
 * numeric task id, a parent task id, a status and the time it was last updated.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class OrchestratorSynchronizationTaskDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("taskId")]
        public long TaskId { get; set; }

        /// <summary>
        /// Non-nullable, so a missing parentTaskId reads as 0.
        /// </summary>
        [JsonProperty("parentTaskId")]
        public long ParentTaskId { get; set; }

        [JsonProperty("testSetExecutionId")]
        public long TestSetExecutionId { get; set; }

        [JsonProperty("status")]
        public OrchestratorSynchronizationTaskStatus Status { get; set; }

        [JsonProperty("tenantId")]
        public Guid TenantId { get; set; }

        /// <summary>
        /// Non-nullable, so a missing value reads as DateTime.MinValue.
        /// </summary>
        [JsonProperty("lastUpdated")]
        public DateTime LastUpdated { get; set; }
    }
}
