namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework.Interfaces;

public interface IEntityRepository
{
    /// <summary>
    /// Marks the entities with their folder links, dependencies and tags for deletion; the unit
    /// of work saves it.
    /// </summary>
    Task DeleteEntityAsync(IEnumerable<long> entityIds, CancellationToken cancellationToken = default);
}
