/*
 * Extends PermissionBaseDto with the id of the tenant the permission applies to.
 */
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TenantPermissionDto : PermissionBaseDto
    {
        public Guid TenantId { get; set; }
    }
}
