/*
 * Builds one fingerprint string for six fixed tables by running a SQL Server
 * CHECKSUM_AGG(BINARY_CHECKSUM(*)) query on each, in array order, over a connection taken from a
 * freshly created context. The per-table results are joined with colons. If any query throws, the
 * error is logged and the partial string gathered so far is returned.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DataMigrator.Orchestrator.Models;
using Microsoft.EntityFrameworkCore;
using Serilog;

namespace DataMigrator.Orchestrator.Utils
{
    public static class OrchestratorDbUtils
    {
        public async static Task<string> CalculateCheckSum(Func<OrchestratorDbContext> sourceContextFactory)
        {
            string[] tableNames = new[] {
                "Tenants", "Robots", "Settings", "Users", "MessageTemplates", "UserLogins",
            };
            // NOLOCK reads without taking shared locks, so the result can include uncommitted
            // rows.
            string checkSumTemplate = "SELECT CHECKSUM_AGG(BINARY_CHECKSUM(*)) FROM {0} WITH (NOLOCK);";
            StringBuilder checksum = new StringBuilder();
            using (var SourceDbContext = sourceContextFactory())
            {
                var conn = SourceDbContext.Database.GetDbConnection();
                await conn.OpenAsync();
                
                try
                {
                    foreach (var tableName in tableNames) 
                    { 
                        var cmd = conn.CreateCommand();
                        cmd.CommandText = string.Format(checkSumTemplate, tableName);
                        var item = cmd.ExecuteScalar();
                        // Each value gets a leading colon, so six tables give a shape like
                        // ":12:-7:0:5:9:3". An empty table's NULL aggregate adds only ":".
                        checksum.Append(":" + item?.ToString());
                    }
                }
                catch (Exception e) 
                {
                    Log.Error("Could not calculate checksum {ex}", e);
                }
                finally
                {
                    conn.Close();
                }
                Log.Information("Get checksum: {0}", checksum.ToString());
            }
            return checksum.ToString();
        }
    }
}
