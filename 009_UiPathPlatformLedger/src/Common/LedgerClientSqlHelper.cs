/*
 * Runs ledger SQL over short-lived connections and turns result rows into LedgerMessage objects.
 * Each Execute method takes a connection factory and creates, opens and disposes its own
 * connection and command for that one call. The two reader-based ExecuteSqlAsync overloads open
 * the reader with SequentialAccess and pass it to MapMessagesAsync. MapMessagesAsync calls
 * GetUiLedgerFromReader once per row, which turns SQL NULLs and sentinel defaults into nullable
 * properties. BuildTopicsQuery and BuildMessageAckQuery produce text fragments meant for placement
 * inside such statements.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.Ledger.Model;

namespace UiPath.Platform.Ledger.Common
{
    internal static class LedgerClientSqlHelper
    {
        /// <summary>
        /// The factory must return a new, unopened connection on every call, since it is opened
        /// here and disposed when the method returns. The parameters argument must not be null,
        /// because it is enumerated without a check. The result is the affected-row count reported
        /// by the provider.
        /// </summary>
        public static async Task<int> ExecuteNonQueryAync(Func<DbConnection> createConnection, string commandStatement, IEnumerable<DbParameter> parameters, CancellationToken cancellationToken = default)
        {
            using var connection = createConnection();
            await connection.OpenAsync(cancellationToken);
            using var command = connection.CreateCommand();
            command.CommandText = commandStatement;
            foreach (var parameter in parameters) command.Parameters.Add(parameter);
            return await command.ExecuteNonQueryAsync(cancellationToken);
        }

        /// <summary>
        /// Here parameters may be null, which sends the statement without any. The messages carry
        /// only Entity; SubscriberId, ClientId and PartitionId stay unset.
        /// </summary>
        public static async Task<ICollection<LedgerMessage>> ExecuteSqlAsync(Func<DbConnection> createConnection, string commandStatement, IEnumerable<DbParameter> parameters = null, CancellationToken cancellationToken = default)
        {
            using var connection = createConnection();
            await connection.OpenAsync(cancellationToken);
            using var command = connection.CreateCommand();
            command.CommandText = commandStatement;
            if (parameters != null)
            {
                foreach (var parameter in parameters) command.Parameters.Add(parameter);
            }
            // With SequentialAccess, columns have to be read in increasing ordinal order. The
            // SELECT must therefore list its columns in the same order in which
            // GetUiLedgerFromReader reads them.
            using var reader = await command.ExecuteReaderAsync(CommandBehavior.SequentialAccess, cancellationToken);
            return await MapMessagesAsync(reader, cancellationToken);
        }

        /// <summary>
        /// Same flow as the overload above, but parameters must not be null. Each message is
        /// stamped with the given subscriber and instance ids and with the row's partition.
        /// </summary>
        public static async Task<ICollection<LedgerMessage>> ExecuteSqlAsync(Func<DbConnection> createConnection, string subscriberId, string instanceId, string commandStatement, IEnumerable<DbParameter> parameters, CancellationToken cancellationToken = default)
        {
            using var connection = createConnection();
            await connection.OpenAsync(cancellationToken);
            using var command = connection.CreateCommand();
            command.CommandText = commandStatement;
            foreach (var parameter in parameters) command.Parameters.Add(parameter);
            using var reader = await command.ExecuteReaderAsync(CommandBehavior.SequentialAccess, cancellationToken);
            return await MapMessagesAsync(subscriberId, instanceId, reader, cancellationToken);
        }

        /// <summary>
        /// Reads a single integer: the first column of the first row, or 0 when the statement
        /// returns no rows. The timeout is DbCommand.CommandTimeout, in seconds. For example, a
        /// statement ending in SELECT 42 returns 42.
        /// </summary>
        public static async Task<int> ExecuteSqlReturnCountAsync(Func<DbConnection> createConnection, string commandStatement, IEnumerable<DbParameter> parameters, int timeout = 30, CancellationToken cancellationToken = default)
        {
            using var connection = createConnection();
            await connection.OpenAsync(cancellationToken);
            using var command = connection.CreateCommand();
            command.CommandText = commandStatement;
            command.CommandTimeout = timeout;
            foreach (var parameter in parameters) command.Parameters.Add(parameter);
            using var reader = await command.ExecuteReaderAsync(cancellationToken);
            int rowsAffected = 0;
            // GetInt32 needs an int column. A bigint count or a NULL in that cell throws instead
            // of converting.
            if (await reader.ReadAsync(cancellationToken)) rowsAffected = reader.GetInt32(0);
            return rowsAffected;
        }
        public static async Task<HashSet<string>> ExecuteSqlReturnStringsAsync(Func<DbConnection> createConnection, string commandStatement, IEnumerable<DbParameter> parameters, int timeout = 30, CancellationToken cancellationToken = default)
        {
            using var connection = createConnection();
            await connection.OpenAsync(cancellationToken);
            using var command = connection.CreateCommand();
            command.CommandText = commandStatement;
            command.CommandTimeout = timeout;
            foreach (var parameter in parameters) command.Parameters.Add(parameter);
            using var reader = await command.ExecuteReaderAsync(cancellationToken);
            // A HashSet is returned, so duplicate strings appear only once.
            HashSet<string> strings = new();
            if (await reader.ReadAsync(cancellationToken)) strings.Add(reader.GetString(0));
            return strings;
        }

        /// <summary>
        /// Produces a comma-separated list of Unicode SQL string literals. For example, topics "a"
        /// and "b'c" give N'a', N'b''c'.
        /// </summary>
        public static string BuildTopicsQuery(IEnumerable<LedgerTopic> topics)
        {
            // Null input gives null, while an empty sequence gives an empty string. Callers have
            // to handle both cases.
            if (topics == null) return null;

            var topicQuery = new StringBuilder();
            for (var index = 0; index < topics.Count(); index++)
            {
                topicQuery.Append("N\'");
                // Each single quote is doubled so that it stays inside the N'...' literal. A null
                // TopicName appends nothing, which yields N''.
                topicQuery.Append(topics.ElementAt(index).TopicName?.Replace("'", "''"));
                topicQuery.Append('\'');
                if (index != topics.Count() - 1)
                    topicQuery.Append(", ");
            }
            return topicQuery.ToString();
        }

        /// <summary>
        /// For example, ids 3, 7 and 9 give "3,7,9". An empty sequence gives "" and null gives
        /// null.
        /// </summary>
        public static string BuildMessageAckQuery(IEnumerable<long> messagesToBeAcked)
        {
            return messagesToBeAcked != null ? string.Join(",", messagesToBeAcked) : null;
        }

        /// <summary>
        /// Maps the reader's current row to a UiLedger, so the reader must already be positioned on
        /// a row. A column name missing from the result set makes GetOrdinal throw.
        /// </summary>
        public static UiLedger GetUiLedgerFromReader(DbDataReader reader)
        {
            Dictionary<string, int> fieldOrdinals = new();

            // Helper: read a field value, caching its ordinal
            T Get<T>(string fieldName, T defaultValue = default)
            {
                if (!fieldOrdinals.TryGetValue(fieldName, out var ordinal))
                    fieldOrdinals[fieldName] = ordinal = reader.GetOrdinal(fieldName);

                // A NULL cell yields the given default instead of throwing. Otherwise
                // GetFieldValue<T> needs the column's type to match T, for example long for
                // LedgerId.
                return reader.IsDBNull(ordinal) ? defaultValue : reader.GetFieldValue<T>(ordinal);
            }

            // The order of this initializer is the order in which columns are read, which matters
            // under SequentialAccess.
            var ledger = new UiLedger
            {
                LedgerId = Get<long>("LedgerId"),
                EntityId = Get<string>("EntityId"),
                EntityName = Get<string>("EntityName"),
                CorrelationId = Get<Guid>("CorrelationId"),
                CustomData = Get("CustomData", string.Empty),
                State = (LedgerState)Get<int>("State"),
                CreationTime = Get<DateTime>("CreationTime"),
                TenantId = Get("TenantId", int.MinValue),
                EventName = Get<string>("EventName"),
                TenantKey = Get("TenantKey", Guid.Empty),
                UserKey = Get("UserKey", Guid.Empty),
                AccountKey = Get("AccountKey", Guid.Empty),
                PartitionId = Get<string>("PartitionId")
            };

            // The sentinel defaults are turned into null here. A stored Guid.Empty or int.MinValue
            // therefore also ends up null, the same as a NULL column.
            ledger.CorrelationId = ledger.CorrelationId == Guid.Empty ? null : ledger.CorrelationId;
            ledger.TenantId = ledger.TenantId == int.MinValue ? null : ledger.TenantId;
            ledger.TenantKey = ledger.TenantKey == Guid.Empty ? null : ledger.TenantKey;
            ledger.UserKey = ledger.UserKey == Guid.Empty ? null : ledger.UserKey;
            ledger.AccountKey = ledger.AccountKey == Guid.Empty ? null : ledger.AccountKey;

            // A row with no PartitionId takes its TenantKey in text form. If both are null,
            // PartitionId stays null.
            if (ledger.PartitionId == null)
                ledger.PartitionId = ledger.TenantKey?.ToString();

            return ledger;
        }

        /// <summary>
        /// Reads every remaining row until ReadAsync returns false. A result with no rows gives an
        /// empty list, not null.
        /// </summary>
        public static async Task<ICollection<LedgerMessage>> MapMessagesAsync(string subscriberId, string instanceId, DbDataReader reader, CancellationToken cancellationToken = default)
        {
            var ledgerMessages = new List<LedgerMessage> {};

            while (await reader.ReadAsync(cancellationToken))
            {
                var ledger = GetUiLedgerFromReader(reader);
                ledgerMessages.Add(new LedgerMessage
                {
                    SubscriberId = subscriberId,
                    ClientId = instanceId,
                    Entity = ledger,
                    PartitionId = ledger.PartitionId
                });
            }
            return ledgerMessages;
        }

        /// <summary>
        /// Same loop as the overload above, but only Entity is set on each message.
        /// </summary>
        public static async Task<ICollection<LedgerMessage>> MapMessagesAsync(DbDataReader reader, CancellationToken cancellationToken = default)
        {
            var ledgerMessages = new List<LedgerMessage> { };

            while (await reader.ReadAsync(cancellationToken))
            {
                var ledger = GetUiLedgerFromReader(reader);
                ledgerMessages.Add(new LedgerMessage
                {
                    Entity = ledger
                });
            }
            return ledgerMessages;
        }
    }
}
