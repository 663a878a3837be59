/*
 * Holds the database schema name that every migration mapping table uses.
 */
namespace UiPath.DatabaseOperations.DataMigration.DataAccess
{
    public static class Constants
    {
        public const string DefaultDatabaseSchema = "datamigration";
    }
}
