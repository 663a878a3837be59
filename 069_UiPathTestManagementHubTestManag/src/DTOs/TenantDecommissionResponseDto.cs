/*
 * Reply to a tenant decommission call, naming the service, tenant, organization, operation, status
 * and hard-delete flag. GetDefaultResponse builds an instance with Status already derived from the
 * flag. OperationId is left for the caller to fill in.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TenantDecommissionResponseDto
    {
        /// <summary>
        /// Get-only with an initializer, so every instance reports testmanager and incoming JSON
        /// cannot change it.
        /// </summary>
        [JsonProperty("serviceType")]
        public string ServiceType { get; } = "testmanager";

        public TenantDecommissionResponseDto(Guid organizationId, Guid tenantId, bool isHardDelete)
        {
            OrganizationId = organizationId;
            TenantId = tenantId;
            IsHardDelete = isHardDelete;
        }

        [JsonProperty("tenantId")]
        public Guid TenantId { get; private set; }

        /// <summary>
        /// Neither the constructor nor GetDefaultResponse sets this, so callers must assign it.
        /// </summary>
        [JsonProperty("operationId")]
        public Guid OperationId { get; set; }

        [JsonProperty("organizationId")]
        public Guid OrganizationId { get; private set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("isHardDelete")]
        public bool IsHardDelete { get; private set; }

        /// <summary>
        /// A hard delete gives Status Deleting and a soft delete gives Deleted. For example,
        /// calling it with isHardDelete true yields Deleting; omitting the argument yields Deleted.
        /// </summary>
        public static TenantDecommissionResponseDto GetDefaultResponse(Guid organizationId, Guid tenantId, bool isHardDelete = false)
        {
            var response =new TenantDecommissionResponseDto(organizationId, tenantId, isHardDelete);
            response.Status = isHardDelete ? "Deleting" : "Deleted";
            return response;
        }
    }
}
