namespace UiPath.ResourceCatalogService.Core;

/// <summary>
/// Kind of a folder, with the values of the source's organization unit types.
/// </summary>
public enum FolderType
{
    Standard = 0,
    Personal = 1,
    Virtual = 2,
    Solution = 3,
    DebugSolution = 4,
}
