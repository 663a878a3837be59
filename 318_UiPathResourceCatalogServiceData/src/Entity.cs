using UiPath.ResourceCatalogService.Core;

namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework;

/// <summary>
/// A resource of the catalog (asset, queue, process, ...), named by its type and key.
/// </summary>
public class Entity
{
    public long Id { get; set; }

    public Guid EntityKey { get; set; }

    public string EntityType { get; set; }

    public EntityScope Scope { get; set; }

    public Guid? TenantKey { get; set; }

    public Guid AccountKey { get; set; }

    public DateTime Timestamp { get; set; }

    public string DisplayName { get; set; }

    public string Description { get; set; }

    public Guid? UserKey { get; set; }

    public EntitySearchState SearchState { get; set; }

    /// <summary>
    /// The system the entity was imported from.
    /// </summary>
    public string Source { get; set; }
}
