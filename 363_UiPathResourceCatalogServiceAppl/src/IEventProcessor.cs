using UiPath.ResourceCatalogService.DataAccess.EntityFramework;

namespace UiPath.ResourceCatalogService.Application;

/// <summary>
/// Stores one received event of a protocol's kind into the catalog.
/// </summary>
public interface IEventProcessor<in TEvent>
{
    Task ProcessAsync(TEvent eventData, EntitiesDbContext entitiesDbContext);
}
