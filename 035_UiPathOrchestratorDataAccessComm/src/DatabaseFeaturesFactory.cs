using System.Data.SqlClient;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.DataAccess.Common
{
    /// <summary>
    /// Reports the features of the SQL Server database that a named connection string reaches.
    /// </summary>
    public class DatabaseFeaturesFactory : IDatabaseFeaturesFactory
    {
        private readonly ISettingsProvider _settingsProvider;

        public DatabaseFeaturesFactory(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public IDatabaseFeatures Create(string connectionName)
        {
            return new SqlDatabaseFeatures(_settingsProvider.GetConnectionString(connectionName));
        }

        private sealed class SqlDatabaseFeatures : IDatabaseFeatures
        {
            private readonly string _connectionString;

            public SqlDatabaseFeatures(string connectionString)
            {
                _connectionString = connectionString;
            }

            /// <summary>
            /// Dynamic data masking is there when the server has the masked-columns catalog view.
            /// </summary>
            public bool DataMaskingSupported()
            {
                using (var connection = new SqlConnection(_connectionString))
                using (var command = new SqlCommand("SELECT CASE WHEN OBJECT_ID('sys.masked_columns') IS NULL THEN 0 ELSE 1 END", connection))
                {
                    connection.Open();
                    return (int)command.ExecuteScalar() == 1;
                }
            }
        }
    }
}
