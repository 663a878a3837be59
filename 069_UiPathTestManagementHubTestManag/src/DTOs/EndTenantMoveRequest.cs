/*
 * Command carrying a tenant id and whether its move ended successfully.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class EndTenantMoveRequest : CommandBase
{
    [JsonProperty("tenantId")]
    public Guid TenantId { get; set; }

    [JsonProperty("isSuccess")]
    public bool IsSuccess { get; set; }
}
