using UiPath.ResourceCatalogService.Core.Models.Tenant;

namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework;

/// <summary>
/// A tenant of an account, keyed by its key.
/// </summary>
public class Tenant
{
    public Guid Key { get; set; }

    public Guid AccountKey { get; set; }

    public TenantState State { get; set; }
}
