/*
 * Runs parameterized SQL against SQL Server, maps ledger rows into LedgerMessage objects and
 * builds the text of SQL IN lists. Each execute method opens its own connection, attaches the
 * caller's parameters and disposes everything before returning, so calls share no state.
 * ExecuteSqlAsync passes its open reader to MapMessagesAsync and closes it only after mapping
 * ends. The two Build methods only return strings and open no connection.
 */
using DataAccess.Ledger.Model;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DataAccess.Ledger.Common
{
    internal static class LedgerClientSqlHelper
    {
        /// <summary>
        /// Returns the row count that ExecuteNonQueryAsync reports, e.g. 3 for a DELETE that
        /// removes three rows; parameters must not be null, though an empty sequence is fine.
        /// </summary>
        public static async Task<int> ExecuteNonQueryAync(string connectionString, string commandStatement, IEnumerable<SqlParameter> parameters, CancellationToken cancellationToken = default)
        {        
            var result = 0;
            using (var connection = new SqlConnection(connectionString))
            {
                await connection.OpenAsync();
                using (var command = new SqlCommand(commandStatement, connection))
                {                    
                    foreach (var sqlParameter in parameters)
                    {
                        command.Parameters.Add(sqlParameter);
                    }
                    result = await command.ExecuteNonQueryAsync(cancellationToken);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns one message per row, or an empty collection when no rows come back; subscriberId
        /// and instanceId are only stamped onto each message.
        /// </summary>
        public static async Task<ICollection<LedgerMessage>> ExecuteSqlAsync(string subscriberId, string instanceId, string connectionString, string commandStatement, IEnumerable<SqlParameter> parameters, CancellationToken cancellationToken = default)
        {           
            ICollection<LedgerMessage> ledgerMessages = null;

            using (var connection = new SqlConnection(connectionString))
            {
                await connection.OpenAsync(cancellationToken);
                using (var command = new SqlCommand(commandStatement, connection))
                {
                    foreach(var parameter in parameters)
                    {
                        command.Parameters.Add(parameter);
                    }
                    SqlDataReader reader = null;
                    try
                    {
                        reader = await command.ExecuteReaderAsync(cancellationToken);
                        ledgerMessages = await MapMessagesAsync(subscriberId, instanceId, reader, cancellationToken);
                    }
                    catch (SqlException sqlException)
                    {
                        throw sqlException;
                    }
                    finally
                    {
                        // Runs on success and on failure; reader is still null when
                        // ExecuteReaderAsync threw, hence the null check.
                        reader?.Close();
                    }
                }
            }

            return ledgerMessages;
        }

        /// <summary>
        /// Makes a comma-separated list of N'...' literals with each single quote doubled, so
        /// topics Orders and Item's give N'Orders', N'Item''s'. Null input returns null, an empty
        /// sequence returns an empty string, and a null TopicName yields N''.
        /// </summary>
        public static string BuildTopicsQuery(IEnumerable<LedgerTopic> topics)
        {
            if(topics == null)
            {
                return null;
            }
            var entityStringBuilder = new StringBuilder();
            for(var index = 0; index < topics.Count(); index++)
            {
                entityStringBuilder.Append("N'");
                entityStringBuilder.Append(topics.ElementAt(index).TopicName?.Replace("'", "''"));
                entityStringBuilder.Append("'");
                if(index != topics.Count() - 1)
                {
                    entityStringBuilder.Append(", ");
                }
            }
            return entityStringBuilder.ToString();
        }

        /// <summary>
        /// Joins ids with bare commas, so 5, 9 and 12 give 5,9,12; an empty sequence gives an empty
        /// string and null gives null.
        /// </summary>
        public static string BuildMessageAckQuery(IEnumerable<long> messagesToBeAcked)
        {
            if(messagesToBeAcked is null)
            {
                return null;
            }

            return String.Join(",", messagesToBeAcked);
        }

        /// <summary>
        /// Reads until ReadAsync returns false and looks each column up by its UiLedger property
        /// name, so the result set must have columns with those names.
        /// </summary>
        public static async Task<ICollection<LedgerMessage>> MapMessagesAsync(string subscriberId, string instanceId, SqlDataReader reader, CancellationToken cancellationToken = default)
        {
            var ledgerMessages = new List<LedgerMessage>();

            while (await reader.ReadAsync(cancellationToken))
            {
                // On NULL, CorrelationId and TenantId become null and CustomData becomes an empty
                // string; a NULL in any other column makes GetFieldValue throw. State is the
                // stored int cast to LedgerState, so 2 becomes Delete.
                var ledgerEntity = new UiLedger
                {
                    LedgerId = reader.GetFieldValue<long>(reader.GetOrdinal(nameof(UiLedger.LedgerId))),
                    EntityName = reader.GetFieldValue<string>(reader.GetOrdinal(nameof(UiLedger.EntityName))),
                    EntityId = reader.GetFieldValue<string>(reader.GetOrdinal(nameof(UiLedger.EntityId))),
                    CorrelationId = !reader.IsDBNull(reader.GetOrdinal(nameof(UiLedger.CorrelationId)))? reader.GetFieldValue<Guid>(reader.GetOrdinal(nameof(UiLedger.CorrelationId))) : null,
                    CreationTime = reader.GetFieldValue<DateTime>(reader.GetOrdinal(nameof(UiLedger.CreationTime))),
                    CustomData = reader.IsDBNull(reader.GetOrdinal(nameof(UiLedger.CustomData))) ? "" : reader.GetFieldValue<string>(reader.GetOrdinal(nameof(UiLedger.CustomData))),
                    State = (LedgerState)reader.GetFieldValue<int>(reader.GetOrdinal(nameof(UiLedger.State))),
                    TenantId = !reader.IsDBNull(reader.GetOrdinal(nameof(UiLedger.TenantId))) ? reader.GetFieldValue<int>(reader.GetOrdinal(nameof(UiLedger.TenantId))) : null,
                };                                

                // MessageId and CreationTime come from the LedgerMessage constructor, not from the
                // row.
                ledgerMessages.Add(new LedgerMessage { SubscriberId = subscriberId, ClientId = instanceId, Entity = ledgerEntity});
            }

            return ledgerMessages;
        }


    }
}
