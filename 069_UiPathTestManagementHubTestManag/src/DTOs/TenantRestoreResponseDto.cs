/*
 * Reply to a tenant restore call. It is shaped like the decommission response but has no
 * hard-delete flag, and it takes its status as given instead of deriving it.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TenantRestoreResponseDto
    {
        /// <summary>
        /// Get-only with an initializer, so every instance reports testmanager.
        /// </summary>
        [JsonProperty("serviceType")]
        public string ServiceType { get; } = "testmanager";

        public TenantRestoreResponseDto(Guid organizationId, Guid tenantId, string status)
        {
            OrganizationId = organizationId;
            TenantId = tenantId;
            Status = status;
        }

        [JsonProperty("tenantId")]
        public Guid TenantId { get; private set; }

        /// <summary>
        /// Neither the constructor nor GetDefaultResponse sets this, so callers assign it.
        /// </summary>
        [JsonProperty("operationId")]
        public Guid OperationId { get; set; }

        [JsonProperty("organizationId")]
        public Guid OrganizationId { get; private set; }

        [JsonProperty("status")]
        public string Status { get; set; }
        /// <summary>
        /// A plain wrapper over the constructor that passes the status through unchanged.
        /// </summary>
        public static TenantRestoreResponseDto GetDefaultResponse(Guid organizationId, Guid tenantId, string status)
        {
            return new TenantRestoreResponseDto(organizationId, tenantId, status);
        }
    }
}
