/*
 * Command that starts a move for one tenant. It ties the move to an operation id and to the role
 * this side plays, and it derives from CommandBase in the messaging namespace.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class StartTenantMoveRequest : CommandBase
    {
        [JsonProperty("tenantId")]
        public Guid TenantId { get; set; }

        [JsonProperty("operationId")]
        public Guid OperationId { get; set; }
        
        [JsonProperty("role")]
        public TenantMoveRole Role { get; set; }
    }
}
