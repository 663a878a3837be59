/*
 * Produces the T-SQL for subscribers that may receive ledger messages out of order. A row in
 * LedgerSubscribers holds each subscriber's cursor. Selecting copies ledger rows past that cursor
 * into LedgerDeliveries, one row per message, and then leases a batch of deliverable rows to the
 * calling client. Acking deletes delivery rows, extending a lease moves their lease times forward,
 * and the dead-letter scan moves rows with too many retries into LedgerDlq. A static cache hands
 * out one builder per schema.
 */
using System.Collections.Generic;
using UiPath.Platform.Ledger.Managers;

namespace UiPath.Platform.Ledger.Managers
{
    /// <summary>
    /// SelectCommandTemplate runs in two phases. In the first it holds an exclusive app lock for
    /// this subscriber, scoped to the transaction and waiting up to {3}. It reads the cursor and
    /// finds the highest id among the next {1} ledger rows whose topic column is in {0}. It copies
    /// those rows into deliveries with lease and visibility set to now, and advances the cursor to
    /// that id; if the lock is denied or nothing matches, nothing moves. Example: cursor 10, {1}=3,
    /// matching ids 12, 15, 20, 21 → 12, 15 and 20 are copied and the cursor becomes 20.
    /// </summary>
    public class LedgerQueriesSqlAnyOrderBuilder : LedgerQueriesSqlBuilderBase
    {
        /// <summary>
        /// Inserts the cursor at LedgerId 0, so the first select reads from the start of the
        /// ledger; the insert has no check for an existing row.
        /// </summary>
        public string InitializeStatement =>
            $@"/* Ledger.Initialize */
            DECLARE @Now AS DATETIME
            SET @Now = GETUTCDATE()

            INSERT INTO [{DbSchema}].[LedgerSubscribers] ([LedgerId], [NextLedgerId], [SubscriberId], [ClientId], [Lease], [LastAckTime], [LastReadTime], [VisibleAfter], [Retries])
            VALUES (0, 0, @SubscriberId, @ClientId, DATEADD(second, @leaseInterval, @Now), @Now, @Now, @Now, 0);
            ";

        /// <summary>
        /// The doubled braces leave a literal {0}, a format placeholder that the caller fills with
        /// a comma-separated list of ledger ids. Deletion is limited to rows of this subscriber
        /// that are held by this client.
        /// </summary>
        public string UpdateAckStatement =>
            $@"/* Ledger.UpdateAck */
            DELETE FROM [{DbSchema}].[LedgerDeliveries]
                WHERE [SubscriberId] = @SubscriberId AND
                    [ClientId] = @ClientId AND
                    [LedgerId] IN ({{0}});";

        /*
            1) Selects a number of messages from the Ledger
            2) Copies them into Deliveries with appropriate leases and visible after
            3) Returns them for delivery
        */

        public string SelectCommandTemplate(string topicsDbColumn = "EntityName") =>
            $@"/* Ledger.SelectMessages */
                DECLARE @EntitiesTableVar TABLE([LedgerId] BIGINT NOT NULL);
                DECLARE @MyTableVar TABLE([ClientId] VARCHAR(256) NOT NULL, [LedgerId] BIGINT NOT NULL);
                DECLARE @Now AS DATETIME

                -- effectively lock moving to deliveries by setting the lease 1 year ahead
                BEGIN TRANSACTION

                SET @Now = GETUTCDATE()

                DECLARE @LedgerId AS BIGINT
                DECLARE @NextLedgerId AS BIGINT
                DECLARE @Resource AS NVARCHAR(255)
                DECLARE @LockResult INT

                SET @Resource = 'Ledger.AnyOrder.' + @SubscriberId

                EXEC @LockResult = sp_getapplock @Resource, 'Exclusive', 'Transaction', {{3}};

                IF (@LockResult >= 0)
                BEGIN
                    SELECT @LedgerId = (
                        SELECT TOP 1 [LedgerId] FROM [{DbSchema}].[LedgerSubscribers] WITH (ROWLOCK, READCOMMITTEDLOCK)
                        WHERE [SubscriberId] = @SubscriberId)

                    SELECT @NextLedgerId = (
                        SELECT MAX(t.LedgerId)
                        FROM (
                            SELECT TOP {{1}} [LedgerId]
                            FROM [{DbSchema}].[Ledger] WITH (ROWLOCK, READCOMMITTEDLOCK)
                            WHERE [LedgerId] > @LedgerId
                                AND [{EscapeIdentifier(topicsDbColumn)}] IN ({{0}})
                            ORDER BY [LedgerId] ASC
                        ) AS t
                    )

                    IF (@NextLedgerId IS NOT NULL)
                    BEGIN

                        INSERT INTO [{DbSchema}].[LedgerDeliveries] ([LedgerId], [SubscriberId], [ClientId], [Lease], [CreatedTime], [LastUpdatedTime], [VisibleAfter], [Retries])
                        SELECT [LedgerId], @SubscriberId, @ClientId, @Now, @Now, @Now, @Now, 0
                        FROM [{DbSchema}].[Ledger]
                        WHERE [LedgerId] > @LedgerId
                            AND [LedgerId] <= @NextLedgerId
                            AND [{EscapeIdentifier(topicsDbColumn)}] IN ({{0}})
                        ORDER BY [LedgerId] ASC

                        UPDATE [{DbSchema}].[LedgerSubscribers]
                        SET
                            [NextLedgerId] = @NextLedgerId,
                            [LedgerId] = @NextLedgerId,
                            [ClientId] = @ClientId,
                            [LastAckTime] = @Now,
                            [LastReadTime] = @Now
                        WHERE [SubscriberId] = @SubscriberId

                    END
                END

                COMMIT TRANSACTION

                SET @Now = GETUTCDATE();

                WITH CTE AS (
                    SELECT TOP {{2}} *
                    FROM [{DbSchema}].[LedgerDeliveries] WITH (ROWLOCK, READPAST, READCOMMITTEDLOCK)
                    WHERE [SubscriberId] = @SubscriberId
                        AND DATEDIFF(SECOND, @Now, [VisibleAfter]) <= 0
                        AND DATEDIFF(SECOND, @Now, [Lease]) <= 0
                    ORDER BY [LedgerId] ASC
                )
                UPDATE CTE
                SET
                    [ClientId] = @ClientId,
                    [Retries] = [Retries] + 1,
                    [VisibleAfter] = @VisibleAfter,
                    [Lease] = DATEADD(SECOND, @leaseInterval, @Now),
                    [LastUpdatedTime] = @Now
                OUTPUT INSERTED.LedgerId
                INTO @EntitiesTableVar

                SELECT l.{LedgerQueriesSqlBuilderBase.LedgerTableFieldNames}
                FROM [{DbSchema}].[Ledger] l WITH (NOLOCK)
                JOIN @EntitiesTableVar e ON l.[LedgerId] = e.[LedgerId];
            ";

        public string ExtendLeaseStatement =>
            $@"/* Ledger.ExtendLease */
                DECLARE @rowCount int = 0;

                UPDATE [{DbSchema}].[LedgerDeliveries]
                SET [Lease] = DATEADD(SECOND, @leaseInterval, GETUTCDATE())
                WHERE [SubscriberId] = @SubscriberId AND [ClientId] = @ClientId AND [LedgerId] >= @LedgerId;

                SELECT @@ROWCOUNT as RowsAffected;";

        /// <summary>
        /// Moves at most {0} deliveries of this subscriber whose Retries exceed {2} into LedgerDlq
        /// in a single DELETE … OUTPUT INTO, stamped with the move time. READPAST skips rows that
        /// other sessions have locked. Example: with {2}=10 a row with Retries 11 moves and a row
        /// with 10 stays.
        /// </summary>
        public string DlqScanQueryCommandTemplate =>
        $@"/* Ledger.DeleteRetries */
                DECLARE @rowCount int = 0;

                DELETE TOP ({{0}}) FROM [{DbSchema}].[LedgerDeliveries] WITH (ROWLOCK, READPAST, READCOMMITTEDLOCK)
                OUTPUT
                      DELETED.[LedgerId],
                      DELETED.[SubscriberId],
                      DELETED.[ClientId],
                      GETUTCDATE(),
                      DELETED.[Retries]
                INTO [{DbSchema}].[LedgerDlq](
                      [LedgerId]
                      ,[SubscriberId]
                      ,[ClientId]
                      ,[CreatedTime]
                      ,[Retries])
                WHERE [Retries] > {{2}} and [SubscriberId] = @SubscriberId;

                SELECT @@ROWCOUNT as RowsAffected;
            ";

        /// <summary>
        /// The base constructor escapes the schema, so every template here embeds it with closing
        /// brackets already doubled.
        /// </summary>
        public LedgerQueriesSqlAnyOrderBuilder(string dbSchema) : base(dbSchema)
        {
        }
    }

    /// <summary>
    /// The builder properties rebuild their SQL text on every access; this cache shares builder
    /// instances, not strings.
    /// </summary>
    public static class LedgerQueriesSqlAnyOrder
    {
        /// <summary>
        /// Keys are the unescaped schema names, compared case-sensitively, so "dbo" and "DBO" get
        /// separate builders; a null key makes TryGetValue throw.
        /// </summary>
        private static readonly Dictionary<string, LedgerQueriesSqlAnyOrderBuilder> _buildersByDbSchema = new Dictionary
            <string, LedgerQueriesSqlAnyOrderBuilder>();

        /// <summary>
        /// The cache is a plain Dictionary guarded by a lock, so calls from several threads at once
        /// do not race on the check and the insert.
        /// </summary>
        public static LedgerQueriesSqlAnyOrderBuilder WithDbSchema(string dbSchema)
        {
            lock (_buildersByDbSchema)
            {
                if (!_buildersByDbSchema.TryGetValue(dbSchema, out var result))
                {
                    result = new LedgerQueriesSqlAnyOrderBuilder(dbSchema);
                    _buildersByDbSchema[dbSchema] = result;
                }

                return result;
            }
        }
    }
}
