namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework;

/// <summary>
/// Link of an entity to a folder. The keys name both ends; the ids are the rows they resolve to.
/// </summary>
public class EntityFolder
{
    public long Id { get; set; }

    public long FolderId { get; set; }

    public long EntityId { get; set; }

    public Guid? FolderKey { get; set; }

    public Guid? EntityKey { get; set; }

    public Guid TenantKey { get; set; }

    public Guid AccountKey { get; set; }

    public Folder Folder { get; set; }

    public Entity Entity { get; set; }
}
