namespace UiPath.ResourceCatalogService.DataAccess.EntityFramework;

/// <summary>
/// A named setting of the service, such as the ledger ingestion switch.
/// </summary>
public class Setting
{
    public string Name { get; set; }

    public string Value { get; set; }
}
