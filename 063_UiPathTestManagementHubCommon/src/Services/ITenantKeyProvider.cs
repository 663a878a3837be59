/*
 * Exposes a tenant filtering switch, an optional current tenant key and a default tenant key.
 */
namespace UiPath.TestManagementHub.Common.Services;

public interface ITenantKeyProvider
{ 
    bool TenantFilterDisabled { get; }
    Guid? GetCurrentTenantKey();
    Guid GetDefaultTenantKey();
}
