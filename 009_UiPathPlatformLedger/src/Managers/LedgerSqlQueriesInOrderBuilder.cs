/*
 * Produces the T-SQL for subscribers that must receive ledger messages in id order. Each
 * subscriber row in LedgerSubscribers holds a committed cursor (LedgerId), the end of the batch
 * last handed out (NextLedgerId), a lease owned by one client, and a retry count with a
 * VisibleAfter delay. Selecting takes the lease and returns the next batch. Acking either moves
 * the cursor or counts a retry and delays; the dead-lettering variant skips a message after too
 * many retries. Deferral and dead-letter statements keep per-subscriber side tables.
 */
using System.Collections.Generic;
using UiPath.Platform.Ledger.Managers;

namespace UiPath.Platform.Ledger.Managers
{
    public class LedgerSqlQueriesInOrderBuilder : LedgerQueriesSqlBuilderBase
    {
        /// <summary>
        /// MERGE inserts a row only when the subscriber id has none, so running it again keeps an
        /// existing cursor and its progress. A new row starts with LedgerId and NextLedgerId at 0.
        /// </summary>
        public string InitializeStatement =>
            $@"/* Ledger.Initialize */
            DECLARE @Now AS DATETIME
            SET @Now = GETUTCDATE()

            MERGE [{DbSchema}].[LedgerSubscribers] AS dest
            USING (SELECT @SubscriberId) AS src ([SubscriberId])
            ON dest.[SubscriberId] = src.[SubscriberId]
            WHEN NOT MATCHED THEN
            INSERT ([LedgerId], [NextLedgerId], [SubscriberId], [ClientId], [Lease], [LastAckTime], [LastReadTime], [VisibleAfter], [Retries])
            VALUES (0, 0, [SubscriberId], @ClientId, DATEADD(second, @leaseInterval, @Now), @Now, @Now, @Now, 0);";

        public string UpdateAckStatement =>
            $@"/* Ledger.UpdateAck */
                DECLARE @Now AS DATETIME
                SET @Now = GETUTCDATE()

                UPDATE [{DbSchema}].[LedgerSubscribers]
                SET
                    [LedgerId] = CASE WHEN @NextLedgerId < 0 THEN [LedgerId] ELSE @NextLedgerId END,
                    [Retries] = CASE WHEN [NextLedgerId] = @NextLedgerId THEN 0 ELSE [Retries] + 1 END,
                    [VisibleAfter] = CASE WHEN [NextLedgerId] = @NextLedgerId THEN @Now ELSE @VisibleAfter END,
                    [LastReadTime] = @Now
                WHERE [SubscriberId] = @SubscriberId and [ClientId] = @ClientId;
            ";

        /// <summary>
        /// Same as UpdateAckStatement, followed by a check against the retry limit in {0}. Past the
        /// limit, the message after the last ack is written to LedgerDlq and the cursor is moved
        /// past it, so the failing message no longer blocks the ones behind it.
        /// </summary>
        public string UpdateAckStatementWithDeadLettering =>
            $@"/* Ledger.UpdateAckStatementWithDeadLettering */
                DECLARE @Now AS DATETIME
                SET @Now = GETUTCDATE()

                UPDATE [{DbSchema}].[LedgerSubscribers]
                SET
                    [LedgerId] = CASE WHEN @NextLedgerId < 0 THEN [LedgerId] ELSE @NextLedgerId END,
                    [Retries] = CASE WHEN [NextLedgerId] = @NextLedgerId THEN 0 ELSE [Retries] + 1 END,
                    [VisibleAfter] = CASE WHEN [NextLedgerId] = @NextLedgerId THEN @Now ELSE @VisibleAfter END,
                    [LastReadTime] = @Now
                WHERE [SubscriberId] = @SubscriberId and [ClientId] = @ClientId;
        
                DECLARE @retries AS INT;
                SELECT @retries = [Retries] FROM [{DbSchema}].[LedgerSubscribers] WHERE [ClientId] = @ClientId AND [SubscriberId] = @SubscriberId;

                DECLARE @dlqNextLedgerId AS BIGINT;
                SELECT @dlqNextLedgerId = [LedgerId] + 1 FROM [{DbSchema}].[LedgerSubscribers] WHERE [ClientId] = @ClientId AND [SubscriberId] = @SubscriberId;
                
                IF @retries > {{0}}
                BEGIN
                    BEGIN TRANSACTION;

                    INSERT INTO [{DbSchema}].[LedgerDlq](
                            [LedgerId]
                            ,[SubscriberId]
                            ,[ClientId]
                            ,[CreatedTime]
                            ,[Retries])
                    VALUES (@dlqNextLedgerId,
                            @SubscriberId,
                            @ClientId,
                            GETUTCDATE(),
                            @retries);

                    UPDATE [{DbSchema}].[LedgerSubscribers]
                    SET
                        [LedgerId] = CASE WHEN @NextLedgerId < 0 THEN [LedgerId] + 1 ELSE @NextLedgerId +1 END,
                        [Retries] = 0,
                        [VisibleAfter] = @Now
                    WHERE [SubscriberId] = @SubscriberId and [ClientId] = @ClientId;

                    COMMIT TRANSACTION;
                END
            ";

        /// <summary>
        /// The subscriber row is claimed only if this client already owns it or its lease has
        /// expired, and only after VisibleAfter; otherwise no result set is returned. NextLedgerId
        /// becomes the highest of the next {1} ids past the cursor whose topic is in {0}. Retries
        /// resets only when that batch end changes, so a redelivered batch keeps its retry count.
        /// The rows with cursor &lt; id ≤ batch end are returned in id order.
        /// </summary>
        public string SelectCommandTemplate(string topicsDbColumn = "EntityName") =>
            $@"/* Ledger.SelectMessages */
                DECLARE @Now AS DATETIME
                SET @Now = GETUTCDATE()

                DECLARE @MyTableVar TABLE([ClientId] NVARCHAR(256) NOT NULL, [LedgerId] BIGINT NOT NULL);

                UPDATE [{DbSchema}].[LedgerSubscribers]
                SET  [Lease] = DATEADD(SECOND, @leaseInterval, @Now),
                     [ClientId] = @ClientId,
                     [LedgerId] = [LedgerId]
                OUTPUT INSERTED.[ClientId], INSERTED.[LedgerId]
                INTO @MyTableVar
                WHERE [SubscriberId] = @SubscriberId AND ([ClientId] = @ClientId OR DATEDIFF(SECOND, @Now, [Lease]) <= 0) AND DATEDIFF(SECOND, @Now, [VisibleAfter]) <= 0

                IF NOT EXISTS (SELECT * FROM @MyTableVar) RETURN;

                DECLARE @LedgerId AS BIGINT
                DECLARE @NextLedgerId AS BIGINT

                SELECT @LedgerId = (
                    SELECT TOP 1 [LedgerId] FROM @MyTableVar)

                SELECT @NextLedgerId = (
                    SELECT TOP 1 MAX(t.LedgerId)
                    FROM (
                        SELECT TOP {{1}} [LedgerId]
                        FROM [{DbSchema}].[Ledger]
                        WHERE [LedgerId] > @LedgerId
                            AND [{EscapeIdentifier(topicsDbColumn)}] IN ({{0}})
                        ORDER BY [LedgerId] ASC
                    ) AS t
                )

                UPDATE [{DbSchema}].[LedgerSubscribers]
                SET  [NextLedgerId] = @NextLedgerId,
                     [Retries] = 0,
                     [LastAckTime] = @Now
                WHERE [SubscriberId] = @SubscriberId AND [ClientId] = @ClientId AND @NextLedgerId IS NOT NULL AND @NextLedgerId <> [NextLedgerId]

                SELECT l.{LedgerQueriesSqlBuilderBase.LedgerTableFieldNames} 
                FROM [{DbSchema}].[Ledger] l WITH (ROWLOCK, READCOMMITTEDLOCK)
                WHERE l.[LedgerId] > @LedgerId
                    AND l.[LedgerId] <= @NextLedgerId
                    AND @LedgerId IS NOT NULL
                    AND @NextLedgerId IS NOT NULL
                    AND l.[{EscapeIdentifier(topicsDbColumn)}] IN ({{0}})
                ORDER BY l.[LedgerId] ASC;
                ";
        public string ExtendLeaseStatement =>
            $@"/* Ledger.ExtendLease */
               {string.Empty}
                DECLARE @rowCount int = 0;

                UPDATE [{DbSchema}].[LedgerSubscribers]
                SET [Lease] = DATEADD(SECOND, @leaseInterval, GETUTCDATE())
                WHERE [SubscriberId] = @SubscriberId AND [ClientId] = @ClientId;

                SELECT @@ROWCOUNT as RowsAffected;";

        /// <summary>
        /// Returns the full ledger rows parked under one deferral id for this subscriber, in id
        /// order.
        /// </summary>
        public string GetDeferredMessagesStatement =>
            $@"/* Ledger.GetDeferredMessages */
               {string.Empty}
               SELECT l.{LedgerQueriesSqlBuilderBase.LedgerTableFieldNames} 
                FROM [{DbSchema}].[Ledger] l 
                JOIN [{DbSchema}].[LedgerDeferredQueue] ldq ON ldq.[LedgerId] = l.[LedgerId]
               WHERE ldq.[DeferralId] = @DeferralId AND ldq.[SubscriberId] = @SubscriberId
               ORDER BY l.[LedgerId] ASC;
               ";

        /// <summary>
        /// An upsert keyed on ledger id, deferral id and subscriber. Deferring the same message
        /// twice under one deferral id keeps one row and only refreshes its Timestamp.
        /// </summary>
        public string AddToDeferredQueueStatement =>
            $@"/* Ledger.AddToDeferredQueue */
               {string.Empty}
                MERGE [{DbSchema}].[LedgerDeferredQueue] AS target
                USING (VALUES (@LedgerId, @DeferralId, @SubscriberId, GETUTCDATE())) 
                       AS source ([LedgerId], [DeferralId], [SubscriberId], [Timestamp])
                ON (target.[LedgerId] = source.[LedgerId] 
                AND target.[DeferralId] = source.[DeferralId]
                AND target.[SubscriberId] = source.[SubscriberId])
                WHEN MATCHED THEN
                    UPDATE SET target.[Timestamp] = source.[Timestamp]
                WHEN NOT MATCHED BY TARGET THEN
                    INSERT ([LedgerId], [DeferralId], [SubscriberId], [Timestamp])
                    VALUES (source.[LedgerId], source.[DeferralId], source.[SubscriberId], source.[Timestamp]);";

        /// <summary>
        /// Clears every entry of the deferral id for this subscriber in one statement, whatever
        /// ledger ids they hold.
        /// </summary>
        public string AckDeferredMessagesStatement =>
            $@"/* Ledger.AckDeferredMessages */
               {string.Empty}
                DELETE FROM [{DbSchema}].[LedgerDeferredQueue]
                WHERE [DeferralId] = @DeferralId AND [SubscriberId] = @SubscriberId;";

        /// <summary>
        /// Lists each distinct partition that holds dead-lettered messages for this subscriber,
        /// leaving out null and blank partition ids.
        /// </summary>
        public string GetDeadLetterQueuePartitionsStatement =>
            $@"/* Ledger.GetDeadLetterQueuePartitions */
               {string.Empty}
               SELECT DISTINCT dlq.[PartitionId]
                FROM [{DbSchema}].[LedgerDlq] dlq
               WHERE dlq.[SubscriberId] = @SubscriberId
                AND dlq.[PartitionId] IS NOT NULL
                AND dlq.[PartitionId] <> '';
               ";

        /// <summary>
        /// An insert-only MERGE matched on ledger id and subscriber. A message already
        /// dead-lettered for this subscriber stays unchanged even if another partition or client is
        /// passed. New rows start with Retries 0.
        /// </summary>
        public string AddToDeadLetterQueueStatement =>
            $@"/* Ledger.AddToDeadLetterQueue */
               {string.Empty}
                MERGE [{DbSchema}].[LedgerDlq] AS target
                USING (VALUES (@LedgerId, @PartitionId, @SubscriberId, @ClientId, GETUTCDATE(), 0)) 
                       AS source ([LedgerId], [PartitionId], [SubscriberId], [ClientId], [CreatedTime], [Retries])
                ON (target.[LedgerId] = source.[LedgerId] 
                AND target.[SubscriberId] = source.[SubscriberId])
                WHEN NOT MATCHED BY TARGET THEN
                    INSERT ([LedgerId], [PartitionId], [SubscriberId], [ClientId], [CreatedTime], [Retries])
                    VALUES (source.[LedgerId], source.[PartitionId], source.[SubscriberId], source.[ClientId], source.[CreatedTime], source.[Retries]);";

        public LedgerSqlQueriesInOrderBuilder(string dbSchema) : base(dbSchema)
        {
        }


    }

    /// <summary>
    /// Per-schema cache, like LedgerQueriesSqlAnyOrder, guarded by a lock.
    /// </summary>
    public static class LedgerSqlQueriesInOrder
    {
        private static readonly Dictionary<string, LedgerSqlQueriesInOrderBuilder> _buildersByDbSchema = new Dictionary
            <string, LedgerSqlQueriesInOrderBuilder>();

        /// <summary>
        /// Keyed by the unescaped schema name. The first call for a schema creates the builder and
        /// later calls reuse that same instance.
        /// </summary>
        public static LedgerSqlQueriesInOrderBuilder WithDbSchema(string dbSchema)
        {
            lock (_buildersByDbSchema)
            {
                if (!_buildersByDbSchema.TryGetValue(dbSchema, out var result))
                {
                    result = new LedgerSqlQueriesInOrderBuilder(dbSchema);
                    _buildersByDbSchema[dbSchema] = result;
                }

                return result;
            }
        }
    }
}
