/*
 * SQL text for the in-order mode, where one LedgerSubscribers row is both the subscriber's cursor
 * and its lease. The select template claims that row for one client and returns the next batch
 * without moving the cursor, and the ack statement then moves the cursor and chooses between
 * success and retry. {0} and {1} are format slots, and the rest are named parameters.
 */
namespace DataAccess.Ledger.Managers
{
    public static class LedgerSqlQueriesInOrder
    {
        public const string InitializeStatement = @"
            DECLARE @now AS DATETIME
            SET @now = GETUTCDATE()

            INSERT INTO [dbo].[LedgerSubscribers] ([LedgerId], [NextLedgerId], [SubscriberId], [ClientId], [Lease], [LastAckTime], [LastReadTime], [VisibleAfter], [Retries]) 
             VALUES( 0, 0, @SubscriberId, @ClientId, DATEADD(second, @leaseInterval, @now), @now, @now, @now, 0);
            ";
        public const string UpdateAckStatement = @"
                DECLARE @now AS DATETIME
                SET @now = GETUTCDATE()

                UPDATE [dbo].[LedgerSubscribers]
                SET 
                    [LedgerId] = (CASE WHEN @NextLedgerId < 0 THEN [LedgerId] ELSE @NextLedgerId END),
                    [Retries] = (CASE WHEN [NextLedgerId] = @NextLedgerId THEN 0 ELSE [Retries] + 1 END),
                    [VisibleAfter] = (CASE WHEN [NextLedgerId] = @NextLedgerId THEN @now ELSE @VisibleAfter END),
                    [LastReadTime] = @now
                WHERE [SubscriberId] = @SubscriberId and [ClientId] = @ClientId;
            ";

        /// <summary>
        /// The claim succeeds when this client holds the row or its lease has lapsed, and
        /// VisibleAfter has passed; otherwise the batch stops before selecting anything. With
        /// cursor 100 and {1} = 50 the batch ends at the 50th matching id, and Retries is reset
        /// only when that end differs from the stored NextLedgerId, so a batch re-read from an
        /// unmoved cursor keeps its count.
        /// </summary>
        public const string SelectCommandTemplate = @"
                DECLARE @MyTableVar TABLE(  
                            [ClientId] VARCHAR(256) NOT NULL,
	                        [LedgerId] BIGINT NOT NULL);  

                DECLARE @now AS DATETIME
                SET @now= GETUTCDATE()

                UPDATE [dbo].[LedgerSubscribers]
                SET  [Lease] = DATEADD(second, @leaseInterval, @now),
                     [ClientId] = @ClientId,
                     [LedgerId] = [LedgerId]
                OUTPUT INSERTED.[ClientId], INSERTED.[LedgerId]
                INTO  @MyTableVar
                WHERE [SubscriberId] = @SubscriberId AND ( [ClientId] = @ClientId OR DATEDIFF(second, @now, [Lease]) <= 0)
                AND DATEDIFF(second, @now, [VisibleAfter]) <= 0

                IF NOT EXISTS (SELECT * FROM @MyTableVar) RETURN; 

                DECLARE @LedgerId AS BIGINT
                DECLARE @NextLedgerId AS BIGINT

                SELECT @LedgerId = (SELECT TOP 1 [LedgerId] FROM @MyTableVar )
                SELECT @NextLedgerId =  ( SELECT TOP 1 MAX( t.LedgerId) FROM 
                                              ( SELECT TOP {1} [LedgerId] FROM [dbo].[Ledger] WHERE
                                                        EXISTS (SELECT * FROM @MyTableVar) 
                                                        AND [LedgerId] > @LedgerId 
                                                        AND [EntityName] IN ( {0} )
                                                        ORDER BY [LedgerId] ASC 
                                               ) AS t 
                                       ) 

                UPDATE [dbo].[LedgerSubscribers]
                SET  [NextLedgerId] = @NextLedgerId,
                     [Retries] = 0,
                     [LastAckTime] = @now
                WHERE [SubscriberId] = @SubscriberId AND [ClientId] = @ClientId AND @NextLedgerId is not NULL AND @NextLedgerId <> [NextLedgerId]

                SELECT * FROM [dbo].[Ledger] WHERE
                                           [LedgerId] > @LedgerId 
                                       AND [LedgerId] <= @NextLedgerId
                                       AND @LedgerId is not NULL
                                       AND @NextLedgerId is not NULL
                                       AND [EntityName] IN ( {0} );
                ";
    }
}
