/*
 * SQL text for the any-order mode: matching ledger rows are copied into LedgerDeliveries per
 * subscriber, then leased, retried and deleted one row at a time, while the LedgerSubscribers row
 * only keeps the read cursor. Named parameters are bound at run time, and the {n} slots are format
 * placeholders filled in first. Unfinished deliveries can later move on to LedgerRetriesQueue and
 * LedgerDlq.
 */
namespace DataAccess.Ledger.Managers
{
    public static class LedgerQueriesSqlAnyOrder
    {
        public const string InitializeStatement = @"
            DECLARE @now AS DATETIME
            SET @now = GETUTCDATE()

            INSERT INTO [dbo].[LedgerSubscribers] ([LedgerId], [NextLedgerId], [SubscriberId], [ClientId], [Lease], [LastAckTime], [LastReadTime], [VisibleAfter], [Retries]) 
             VALUES( 0, 0, @SubscriberId, @ClientId, DATEADD(second, @leaseInterval, @now), @now, @now, @now, 0);
            ";
        /// <summary>
        /// {0} is a comma-separated id list. A lease by another client rewrites ClientId, so an ack
        /// from the earlier holder then deletes nothing.
        /// </summary>
        public const string UpdateAckStatement = 
            @"DELETE FROM [dbo].[LedgerDeliveries]
                WHERE [SubscriberId] = @SubscriberId AND 
                     [ClientId] = @ClientId AND
                     [LedgerId] IN ( {0} );";

        /// <summary>
        /// {0} is the entity-name IN list, {1} the number of new ledger rows copied per call and
        /// {2} the number of deliveries leased. In the transaction, with cursor 100, {1} = 50 and
        /// every id matching, rows 101 to 150 become deliveries and the cursor moves to 150; with
        /// no newer rows NextLedgerId is NULL and nothing changes. Then up to {2} deliveries whose
        /// Lease and VisibleAfter are not after now, highest id first and skipping locked rows, get
        /// this ClientId, one more retry, VisibleAfter from its parameter and a fresh lease; their
        /// ledger rows are returned.
        /// </summary>
        public const string SelectCommandTemplate = @"
				DECLARE @EntitiesTableVar TABLE(  
	                        [LedgerId] BIGINT NOT NULL);  

                DECLARE @MyTableVar TABLE(  
                            [ClientId] VARCHAR(256) NOT NULL,
	                        [LedgerId] BIGINT NOT NULL);  


                DECLARE @now AS DATETIME

                -- effectively lock moving to deliveries by setting the lease 1 year ahead
                BEGIN TRANSACTION

                SET @now= GETUTCDATE()

                DECLARE @LedgerId AS BIGINT
                DECLARE @NextLedgerId AS BIGINT

                SELECT @LedgerId = (SELECT TOP 1 [LedgerId] FROM [dbo].[LedgerSubscribers] WITH (ROWLOCK, UPDLOCK, HOLDLOCK)
                            WHERE [SubscriberId] = @SubscriberId)

                SELECT @NextLedgerId =  ( SELECT TOP 1 MAX( t.LedgerId) FROM 
                                              ( SELECT TOP {1} [LedgerId] FROM [dbo].[Ledger] WITH (ROWLOCK, UPDLOCK, HOLDLOCK) WHERE
                                                            [LedgerId] > @LedgerId 
                                                        AND [EntityName] IN ( {0} )
                                                        ORDER BY [LedgerId] ASC 
                                               ) AS t )

						
				INSERT INTO [dbo].[LedgerDeliveries] ([LedgerId], [SubscriberId], [ClientId], [Lease], [CreatedTime], [LastUpdatedTime], [VisibleAfter], [Retries])
                SELECT [LedgerId], @SubscriberId, @ClientId, @now, @now, @now, @now, 0
				FROM [dbo].[Ledger] WHERE
                                           [LedgerId] > @LedgerId 
                                       AND [LedgerId] <= @NextLedgerId
                                       AND @NextLedgerId is not NULL
                                       AND [EntityName] IN ( {0} )

				UPDATE [dbo].[LedgerSubscribers]
                SET  [NextLedgerId] = @NextLedgerId,
				     [LedgerId] = @NextLedgerId, 
                     [ClientId] = @ClientId,
                     [LastAckTime] = @now,
                     [LastReadTime] = @now
                WHERE [SubscriberId] = @SubscriberId AND @NextLedgerId is not NULL

             COMMIT TRANSACTION


				SET @now= GETUTCDATE()


				UPDATE [dbo].[LedgerDeliveries] with (ROWLOCK)
				SET    [ClientId] = @ClientId, 
                       [Retries] = [Retries] + 1,
                       [VisibleAfter] = @VisibleAfter,
                       [Lease] = DATEADD(second, @leaseInterval, @now),
                       [LastUpdatedTime] = @now
				OUTPUT INSERTED.LedgerId
				INTO @EntitiesTableVar		
				WHERE  [SubscriberId] = @SubscriberId AND [LedgerId] IN  (
                              SELECT TOP {2} [LedgerId] 
                              FROM [dbo].[LedgerDeliveries] WITH (ROWLOCK, UPDLOCK, READPAST)
                              WHERE [SubscriberId] = @SubscriberId 
                                 AND DATEDIFF(second, @now, [VisibleAfter]) <= 0
                                 AND  DATEDIFF(second, @now, [Lease]) <= 0 
                              ORDER BY [LedgerId] desc)

			   SELECT * FROM [dbo].[Ledger] l WITH (NOLOCK) , @EntitiesTableVar AS e  WHERE l.[LedgerId] = e.[LedgerId];
            ";

        public const string dlqScanQuery = @"
                DELETE TOP (@top) FROM [dbo].[LedgerDeliveries]
                OUTPUT 
                      DELETED.[LedgerId],
                      DELETED.[SubscriberId],
                      DELETED.[ClientId],
                      DELETED.[Lease],
                      GETUTCDATE(),
                      DELETED.[LastUpdatedTime],
                      DELETED.[VisibleAfter],
                      DELETED.[Retries]
                INTO [dbo].[LedgerRetriesQueue](
                      [LedgerId]
                      ,[SubscriberId]
                      ,[ClientId]
                      ,[Lease]
                      ,[CreatedTime]
                      ,[LastUpdatedTime]
                      ,[VisibleAfter]
                      ,[Retries])
                WHERE {0}; 

                DELETE TOP (@top) FROM [dbo].[LedgerRetriesQueue]
                OUTPUT 
                      DELETED.[LedgerId],
                      DELETED.[SubscriberId],
                      DELETED.[ClientId],
                      GETUTCDATE(),
                      DELETED.[Retries]
                INTO [dbo].[LedgerDlq](
                      [LedgerId]
                      ,[SubscriberId]
                      ,[ClientId]
                      ,[CreatedTime]
                      ,[Retries])
                WHERE {0}; 
            ";

    }
}
