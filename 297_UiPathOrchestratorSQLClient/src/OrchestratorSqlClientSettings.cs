/*
 * Holds the SQL Server connection string that UiPathContext reads.
 */
using System.ComponentModel.DataAnnotations;

namespace UiPath.Orchestrator.SQL.Client
{
    public class OrchestratorSqlClientSettings
    {
        public string ConnectionString { get; set; }
    }
}
