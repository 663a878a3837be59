namespace UiPath.TestManagementHub.Search.Abstractions.Enums
{
    public enum RebuildStrategy
    {
        /// <summary>
        /// Numeric values are pinned, so reordering members does not change stored values.
        /// </summary>
        FromMessageHistory = 0,
        FromDatabase = 1,

        // Names the search service uses: the events log is the message history, the tables are
        // the database, and the rebuild the search endpoint starts drops the index and refills it
        // from the database.
        FromEventsLog = FromMessageHistory,
        FromTables = FromDatabase,
        DropAndRebuild = FromDatabase
    }
}
