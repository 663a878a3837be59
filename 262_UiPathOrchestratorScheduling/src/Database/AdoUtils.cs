/*
 * Runs a SQL script whose batches are separated by GO lines. The script is split on lines holding
 * only GO, and every non-blank batch runs in order on one command inside one transaction. The
 * transaction is committed only after the last batch succeeds.
 */
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace UiPath.Orchestrator.Scheduling.Database
{
    public static class AdoUtils
    {
        private const string GoSeparatorPattern = @"^GO\s*$";

        /// <summary>
        /// Executes a SQL script containing GO keyword separators
        /// </summary>
        /// <param name="connection">An opened SQL connection</param>
        /// <param name="sql">The SQL script</param>
        public static void ExecuteGoSeparatedSqlScript(SqlConnection connection, string sql)
        {
            // Multiline makes ^ and $ match at each line, so a GO inside a statement is not a
            // separator. IgnoreCase also accepts go, and \s* absorbs a trailing \r from CRLF text.
            var regex = new Regex(GoSeparatorPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);

            string[] batches = regex.Split(sql);

            SqlTransaction tx = connection.BeginTransaction();
            using (SqlCommand command = connection.CreateCommand())
            {
                command.Connection = connection;
                command.Transaction = tx;

                foreach (string batch in batches)
                {
                    // A trailing or doubled GO leaves empty pieces, for example "A\nGO\n" gives
                    // "A\n" and an empty string, so those are skipped.
                    if (string.IsNullOrWhiteSpace(batch))
                    {
                        continue;
                    }

                    command.CommandText = batch;
                    command.CommandType = CommandType.Text;

                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (SqlException)
                    {
                        // A SqlException in any batch rolls back every earlier batch before it is
                        // rethrown.
                        tx.Rollback();
                        throw;
                    }
                }
            }
            tx.Commit();
        }
    }
}
