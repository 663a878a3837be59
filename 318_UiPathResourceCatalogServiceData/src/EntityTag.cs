namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework;

/// <summary>
/// Link of an entity to a tag.
/// </summary>
public class EntityTag
{
    public long EntityId { get; set; }

    public long TagId { get; set; }

    public Guid AccountKey { get; set; }

    public Guid? TenantKey { get; set; }
}
