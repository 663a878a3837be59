namespace UiPath.ResourceCatalogService.Core.Ledger;

/// <summary>
/// The ledger event names of tag changes, named like the folder events ("folders.create", ...).
/// </summary>
public static class LedgerTopics
{
    public const string TagsCreate = "tags.create";
    public const string TagsUpdate = "tags.update";
    public const string TagsDelete = "tags.delete";
}
