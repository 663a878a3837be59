/*
 * Pairs a tenant id with that tenant's maintenance state, whose JSON form follows the serializer
 * settings.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class MaintenanceDto
    {
        [JsonProperty("tenantId")]
        public Guid TenantId { get; set; }

        [JsonProperty("state")]
        public MaintenanceState State { get; set; }
    }
}
