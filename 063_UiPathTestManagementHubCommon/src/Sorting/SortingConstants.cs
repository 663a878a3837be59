namespace UiPath.TestManagementHub.Common.Sorting;

/// <summary>
/// Sort query patterns and the column names that sort requests rename.
/// </summary>
public static class SortingConstants
{
    public const string OrderDesc = "desc";

    /// <summary>
    /// Legacy form "desc(Name)" or "asc(Name)".
    /// </summary>
    public const string OldSortingRegex = @"^(?<direction>(?i:asc|desc))\((?<property>[A-Za-z_][A-Za-z0-9_]*)\)$";

    /// <summary>
    /// OData form "Name desc" or "Name asc"; without a direction the sort is ascending.
    /// </summary>
    public const string SortingRegex = @"^(?<property>[A-Za-z_][A-Za-z0-9_]*)(\s+(?<direction>(?i:asc|desc)))?$";

    public const string ObjKey = "objKey";

    public const string Created = "created";
}
