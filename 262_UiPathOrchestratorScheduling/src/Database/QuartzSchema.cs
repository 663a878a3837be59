/*
 * Creates the Quartz database objects on first use. It loads the create_database.sql script
 * embedded in this assembly, opens a connection, and runs the script through AdoUtils only when no
 * schema named quartz exists yet, so later calls do nothing.
 */
using System.Data.SqlClient;
using System.Reflection;
using UiPath.Orchestrator.Core.Resources;

namespace UiPath.Orchestrator.Scheduling.Database
{
    public static class QuartzSchema
    {
        private const string DefaultNamespace = "UiPath.Orchestrator.Scheduling";
        private const string DbScriptPath = "Database";
        private const string DbCreateScript = "create_database.sql";

        private static readonly string DbSelectSchema = "SELECT [SCHEMA_NAME] FROM [INFORMATION_SCHEMA].[SCHEMATA] WHERE [SCHEMA_NAME] = 'quartz'";

        public static void CreateDatabaseSchema(string connectionString)
        {
            var createDatabaseScript = ResourceUtils.GetTextEmbeddedResource(
                $"{DefaultNamespace}.{DbScriptPath}.{DbCreateScript}",
                Assembly.GetExecutingAssembly()
            );

            using(var dbConnection = new SqlConnection(connectionString))
            {
                dbConnection.Open();
                if(SchemaExists(dbConnection))
                {
                    return;
                }

                AdoUtils.ExecuteGoSeparatedSqlScript(dbConnection, createDatabaseScript);
            }
        }

        private static bool SchemaExists(SqlConnection connection)
        {

            using (var cmd = new SqlCommand(DbSelectSchema, connection))
            {
                // ExecuteScalar returns null when the query yields no row, so any returned row
                // means the quartz schema is already there.
                return cmd.ExecuteScalar() != null;
            }
        }
    }
}
