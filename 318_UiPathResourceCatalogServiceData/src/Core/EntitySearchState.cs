namespace UiPath.ResourceCatalogService.Core;

/// <summary>
/// Whether an entity shows up in searches.
/// </summary>
public enum EntitySearchState
{
    Indexed = 0,
    Hidden = 1,
}
