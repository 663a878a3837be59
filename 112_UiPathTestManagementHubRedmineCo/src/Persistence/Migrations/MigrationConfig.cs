/*
 * Names for the database schema, tables and token uniqueness constraint that the connector's
 * persistence migrations use.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Persistence.Migrations;

public static class MigrationConfig
{
    public const string SCHEMA = "tmredmine";

    public const string TABLE_CONNECTIONS = "Connections";
    public const string TABLE_REQUIREMENTS = "Requirements";
    public const string TABLE_BACKGROUNDTASKS = "BackgroundTasks";

    public const string UNIQUE_CONSTRAINT_TOKEN = "UC_Token";
}
