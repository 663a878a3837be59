using System.Data.SqlClient;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.DataAccess.Common
{
    /// <summary>
    /// The features of the database behind a named connection string.
    /// </summary>
    public class DatabaseFeaturesFactory : IDatabaseFeaturesFactory
    {
        private readonly ISettingsProvider _settingsProvider;

        public DatabaseFeaturesFactory(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        /// <summary>
        /// Null when the connection string is not set.
        /// </summary>
        public IDatabaseFeatures Create(string connectionName)
        {
            var connectionString = _settingsProvider.GetConnectionString(connectionName);
            return string.IsNullOrEmpty(connectionString) ? null : new SqlDatabaseFeatures(connectionString);
        }

        private sealed class SqlDatabaseFeatures : IDatabaseFeatures
        {
            private readonly string _connectionString;

            public SqlDatabaseFeatures(string connectionString) => _connectionString = connectionString;

            /// <summary>
            /// Dynamic data masking is there when the server has the masked-columns view.
            /// </summary>
            public bool DataMaskingSupported()
            {
                using var connection = new SqlConnection(_connectionString);
                connection.Open();
                using var command = new SqlCommand("SELECT CASE WHEN OBJECT_ID('sys.masked_columns') IS NULL THEN 0 ELSE 1 END", connection);
                return (int)command.ExecuteScalar() == 1;
            }
        }
    }
}
