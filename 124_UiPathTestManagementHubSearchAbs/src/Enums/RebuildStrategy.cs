namespace UiPath.TestManagementHub.Search.Abstractions.Enums
{
    public enum RebuildStrategy
    {
        /// <summary>
        /// Numeric values are pinned, so reordering members does not change stored values.
        /// </summary>
        FromMessageHistory = 0,
        FromDatabase = 1
    }
}
