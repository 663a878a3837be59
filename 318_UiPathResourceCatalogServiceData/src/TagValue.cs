namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework;

/// <summary>
/// A value given to a value-type tag label.
/// </summary>
public class TagValue
{
    public long Id { get; set; }

    public Guid Key { get; set; }

    public long TagLabelId { get; set; }

    public string DisplayValue { get; set; }

    public string NormalizedValue { get; set; }

    public Guid AccountKey { get; set; }

    public Guid? TenantKey { get; set; }

    public DateTime Timestamp { get; set; }

    public TagLabel TagLabel { get; set; }
}
