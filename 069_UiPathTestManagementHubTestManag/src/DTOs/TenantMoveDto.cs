/*
 * State record for one tenant move: the tenant, the operation, the move state and this side's
 * role, plus a long database version id.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TenantMoveDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("tenantId")]
        public Guid TenantId { get; set; }

        [JsonProperty("operationId")]
        public Guid OperationId { get; set; }

        [JsonProperty("dbVersionId")]
        public long DbVersionId { get; set; }

        /// <summary>
        /// State and Role have no converter attribute, so by default they serialize as numbers.
        /// </summary>
        [JsonProperty("state")]
        public TenantMoveState State { get; set; }

        [JsonProperty("role")]
        public TenantMoveRole Role { get; set; }
    }
}
