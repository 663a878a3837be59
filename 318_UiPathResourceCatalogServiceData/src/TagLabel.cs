using UiPath.ResourceCatalogService.Core;

namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework;

/// <summary>
/// A tag name of an account or tenant, shared by all tags of that name and type.
/// </summary>
public class TagLabel
{
    public long Id { get; set; }

    public Guid Key { get; set; }

    public string DisplayName { get; set; }

    public string NormalizedName { get; set; }

    public TagType Type { get; set; }

    public Guid AccountKey { get; set; }

    public Guid? TenantKey { get; set; }

    public DateTime Timestamp { get; set; }
}
