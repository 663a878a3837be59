/*
 * Tenant id that may be null, unlike ITenantAware's Guid.
 */
namespace UiPath.TestManagementHub.Common.Domain;

public interface IMayBeTenantAware
{
    Guid? TenantId { get; set; }
}
