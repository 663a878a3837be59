/*
 * Database schema and table names for the connector's connections and background tasks.
 */
namespace UiPath.TestManagementHub.WebHook.Connector.Persistence;

public static class MigrationConfig
{
    public const string SCHEMA = "tmwebhook";
    public const string TABLE_CONNECTIONS = "Connections";
    public const string TABLE_BACKGROUNDTASKS = "BackgroundTasks";
}
