/*
 * Audit record of one tenant decommission operation: the tenant and organization, when the
 * operation started and ended, its status and type, the callback URL and the deletion time. Unlike
 * most DTOs here, its JSON keys are PascalCase and match the property names exactly.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TenantDecommissionAuditDto
    {
        [JsonProperty("Id")]
        public Guid Id { get; set; }

        [JsonProperty("TenantId")]
        public Guid TenantId { get; set; }

        [JsonProperty("OperationId")]
        public Guid OperationId { get; set; }

        [JsonProperty("OperationStart")]
        public DateTime OperationStart { get; set; }

        /// <summary>
        /// Nullable, so an audit row can exist before it has an end time.
        /// </summary>
        [JsonProperty("OperationEnd")]
        public DateTime? OperationEnd { get; set; }

        [JsonProperty("OperationStatus")]
        public TenantDecommissionOperationStatus OperationStatus { get; set; }

        [JsonProperty("OperationType")]
        public TenantDecommissionOperationType OperationType { get; set; }

        [JsonProperty("Created")]
        public DateTime Created { get; set; }

        [JsonProperty("OrganizationId")]
        public Guid OrganizationId { get; set; }

        [JsonProperty("CallbackUrl")]
        public string CallbackUrl { get; set; }

        /// <summary>
        /// Also nullable here, while the request DTO's DeletionTime is a plain DateTime.
        /// </summary>
        [JsonProperty("DeletionTime")]
        public DateTime? DeletionTime { get; set; }
    }
}
