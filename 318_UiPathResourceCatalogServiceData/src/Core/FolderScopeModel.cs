namespace UiPath.ResourceCatalogService.Core;

/// <summary>
/// An entity type that a user may see in the folder with the given code.
/// </summary>
public class FolderScopeModel
{
    public string EntityType { get; set; }

    public string FolderCode { get; set; }
}
