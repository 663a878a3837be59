/*
 * Plain record of one tenant move step: the tenant, the step name, its state and its arguments.
 */
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class CreateTenantMoveStepRequest
    {
        public Guid TenantId { get; set; }
        public string Name { get; set; }
        public string State { get; set; }
        public string Arguments { get; set; }
    }
}
