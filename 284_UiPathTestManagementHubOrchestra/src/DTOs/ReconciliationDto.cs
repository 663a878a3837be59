/*
 * Reconciliation record for a tenant, tied to a maintenance start and optionally to a test set
 * execution or batch.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class ReconciliationDto
    {
        public Guid Id { get; set; }
        public Guid TenantId { get; set; }
        public DateTime MaintenanceStart { get; set; }
        public long? TestSetExecutionId { get; set; }
        public Guid? BatchExecutionKey { get; set; }
        public DateTime? InitializedAt { get; set; }
        /// <summary>
        /// Excluded from JSON serialization by JsonIgnore.
        /// </summary>
        [JsonIgnore]
        public byte[] Version { get; set; }
    }
}
