namespace UiPath.TestManagementHub.Common.Database;

/// <summary>
/// Names shared by the connectors' migrations: the key columns their foreign keys are named after.
/// </summary>
public static class DatabaseConstants
{
    public static class RowKeys
    {
        public const string ConnectionId = nameof(ConnectionId);
    }
}
