using System.Data.SqlClient;

namespace UiPath.Common.Helpers
{
    /// <summary>
    /// Looks at the database that a connection string names.
    /// </summary>
    public class SqlHelper
    {
        private const string MasterDatabase = "master";

        /// <summary>
        /// Asks the server's master database whether the named database exists.
        /// </summary>
        public virtual bool DatabaseExists(string connectionString)
        {
            var builder = new SqlConnectionStringBuilder(connectionString);
            var databaseName = builder.InitialCatalog;
            builder.InitialCatalog = MasterDatabase;

            using (var connection = new SqlConnection(builder.ConnectionString))
            using (var command = new SqlCommand("SELECT DB_ID(@name)", connection))
            {
                command.Parameters.AddWithValue("@name", databaseName);
                connection.Open();
                var id = command.ExecuteScalar();
                return id != null && !(id is System.DBNull);
            }
        }

        /// <summary>
        /// Counts the tables of the database, only those of one schema when a schema is given.
        /// </summary>
        public virtual int CountTables(string connectionString, string tableSchema = null)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(
                "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE' AND (@schema IS NULL OR TABLE_SCHEMA = @schema)",
                connection))
            {
                command.Parameters.AddWithValue("@schema", (object)tableSchema ?? System.DBNull.Value);
                connection.Open();
                return (int)command.ExecuteScalar();
            }
        }
    }
}
