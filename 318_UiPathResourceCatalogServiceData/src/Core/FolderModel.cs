namespace UiPath.ResourceCatalogService.Core;

/// <summary>
/// A folder as the application services take and return it.
/// </summary>
public class FolderModel
{
    public Guid Key { get; set; }

    public string Code { get; set; }

    public string DisplayName { get; set; }

    public string FullyQualifiedName { get; set; }

    public Guid TenantKey { get; set; }

    public Guid AccountKey { get; set; }

    public Guid? UserKey { get; set; }

    public DateTime Timestamp { get; set; }
}
