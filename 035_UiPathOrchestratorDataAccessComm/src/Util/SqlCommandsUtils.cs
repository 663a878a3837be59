using System.Data.SqlClient;

namespace UiPath.Orchestrator.DataAccess.Common.Util
{
    public static class SqlCommandsUtils
    {
        public const string HasQuartzSchemaSql = "SELECT COUNT(*) FROM sys.schemas WHERE name = @schema";

        /// <summary>
        /// Whether the database holds the scheduler's tables (the quartz schema); a database where
        /// the scheduler never ran has nothing to migrate.
        /// </summary>
        public static bool HasQuartzSchema(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(HasQuartzSchemaSql, connection))
            {
                command.Parameters.AddWithValue("@schema", "quartz");
                connection.Open();
                return (int)command.ExecuteScalar() > 0;
            }
        }
    }
}
