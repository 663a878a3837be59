/*
 * Carries the tenant id, its account id and both names used to create a tenant.
 */
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class CreateTenantRequest
    {
        public Guid Id { get; set; }
        public Guid AccountId { get; set; }
        public string TenantName { get; set; }
        public string AccountName { get; set; }
    }
}
