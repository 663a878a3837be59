/*
 * Constants naming the tmsrch schema and the SearchIndex table.
 */
namespace UiPath.TestManagementHub.Search.Persistence.Migrations;

public static class MigrationConfig
{
    public const string Schema = "tmsrch";
    public const string Table = "SearchIndex";
}
