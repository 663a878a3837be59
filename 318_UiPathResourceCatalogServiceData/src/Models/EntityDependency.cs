namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework.Models;

/// <summary>
/// An entity that depends on another (a queue on its process, a trigger on its queue, ...).
/// </summary>
public class EntityDependency
{
    /// <summary>
    /// Two dependencies are the same link when they join the same two entities.
    /// </summary>
    public static IEqualityComparer<EntityDependency> EqualityComparer { get; } = new LinkComparer();

    public long EntityId { get; set; }

    public long DependsOnId { get; set; }

    public Guid AccountKey { get; set; }

    public Guid TenantKey { get; set; }

    private sealed class LinkComparer : IEqualityComparer<EntityDependency>
    {
        public bool Equals(EntityDependency x, EntityDependency y)
            => ReferenceEquals(x, y) || (x is not null && y is not null && x.EntityId == y.EntityId && x.DependsOnId == y.DependsOnId);

        public int GetHashCode(EntityDependency obj) => HashCode.Combine(obj.EntityId, obj.DependsOnId);
    }
}
