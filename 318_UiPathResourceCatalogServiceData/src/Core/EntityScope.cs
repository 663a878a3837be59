namespace UiPath.ResourceCatalogService.Core;

/// <summary>
/// Where an entity lives: the account, a tenant, or folders of a tenant.
/// </summary>
public enum EntityScope
{
    Account = 0,
    Tenant = 1,
    Folder = 2,
}
