using UiPath.ResourceCatalogService.Core;

namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework;

public class Folder
{
    public long Id { get; set; }

    public Guid Key { get; set; }

    public string Code { get; set; }

    public string DisplayName { get; set; }

    public string FullyQualifiedName { get; set; }

    public FolderType Type { get; set; }

    public DateTime Timestamp { get; set; }

    public Guid TenantKey { get; set; }

    public Guid AccountKey { get; set; }

    public Guid? UserKey { get; set; }
}
