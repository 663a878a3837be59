using UiPath.ResourceCatalogService.Core;

namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework;

/// <summary>
/// A tag (name and, for value tags, value) of an account or tenant.
/// </summary>
public class Tag
{
    public long Id { get; set; }

    public Guid Key { get; set; }

    public string DisplayName { get; set; }

    public string DisplayValue { get; set; }

    public string NormalizedName { get; set; }

    public string NormalizedValue { get; set; }

    public TagType Type { get; set; }

    public Guid AccountKey { get; set; }

    public Guid? TenantKey { get; set; }

    public DateTime Timestamp { get; set; }

    /// <summary>
    /// The form tags are matched by: trimmed and upper-cased, so names that differ only in case
    /// or surrounding blanks are one tag.
    /// </summary>
    public static string Normalize(string value) => value?.Trim().ToUpperInvariant();
}
