/*
 * Tracks a subscriber's progress through a SQL ledger table and hands out batches of ledger rows,
 * either strictly in order from one stored position or in any order through per-message delivery
 * rows. LoadConfig must run first: it sets the ids, connection string, delivery mode and
 * SqlConfig, and builds the topic list and batch sizes into two query texts. InitializeAsync then
 * registers the subscriber row, GetLedgerMessageAsync picks the query for the mode and fetches a
 * batch, and the caller acknowledges with AckMessagesInOrderAsync or AckAnyOrderMessagesAsync. SQL
 * errors are logged and not rethrown.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config;
using DataAccess.Ledger.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;

namespace DataAccess.Ledger.Managers
{
    using System.Linq;

    [SuppressMessage("StyleCop.CSharp.SpacingRules", "SA1008:OpeningParenthesisMustBeSpacedCorrectly", Justification = "Reviewed.")]
    public sealed class LedgerManagerSql : ILedgerSqlManager
    {
        /// <summary>
        /// SQL Server error number for a duplicate key in a unique index.
        /// </summary>
        private const int SqlErrorDuplicateKey = 2601;

        private readonly ILogger _logger;

        /// <summary>
        /// Assigned only by LoadConfig; each LoadConfig call creates a new GUID for _instanceId, so
        /// every load acts as a new client.
        /// </summary>
        private string _componentId;
        private string _instanceId;
        private string _connectionString;
        private LedgerSubscriberDeliveryType _ledgerSubscriberDeliveryType;

        /// <summary>
        /// Built once in LoadConfig with the topic list and batch sizes written into the text;
        /// later changes to SqlConfig batch sizes do not reach them, while lease and visibility
        /// times are read on each call.
        /// </summary>
        private string _selectCommandInOrder;
        private string _selectCommandAnyOrder;
        private string _topicsString;

        /// <summary>
        /// Null until LoadConfig or an explicit assignment sets it, and InitializeAsync
        /// dereferences it.
        /// </summary>
        public LedgerSubscriberSqlConfiguration SqlConfig { get; set; }

        public LedgerManagerSql(ILogger<LedgerManagerSql> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Registers this client with a subscriber row at LedgerId 0 that is leased for LeaseTime
        /// from now and visible immediately.
        /// </summary>
        public async Task<LedgerTaskStatus> InitializeAsync( CancellationToken cancellationToken = default( CancellationToken ) )
        {
             
            var result = LedgerTaskStatus.Success;

            _logger.LogInformation("LedgerManagerSql::InitializeAsync - Initializing component id := {0} instance id := {1} sql configuration := {2}", _componentId, _instanceId, SqlConfig.ToDebugLog());

            List<SqlParameter> sqlParams = new List<SqlParameter>
            {
                new SqlParameter("SubscriberId", _componentId),
                new SqlParameter("ClientId", _instanceId),
                new SqlParameter("leaseInterval", SqlConfig.LeaseTime.TotalSeconds)
            };

            try
            {
                await LedgerClientSqlHelper.ExecuteNonQueryAync(_connectionString, @"
            DECLARE @now AS DATETIME
            SET @now = GETUTCDATE()

            INSERT INTO [dbo].[LedgerSubscribers] ([LedgerId], [NextLedgerId], [SubscriberId], [ClientId], [Lease], [LastAckTime], [LastReadTime], [VisibleAfter], [Retries]) 
             VALUES( 0, 0, @SubscriberId, @ClientId, DATEADD(second, @leaseInterval, @now), @now, @now, @now, 0);
            ", sqlParams, cancellationToken);
            }
            catch (SqlException e)
            {
                // A duplicate key means the row already exists, so registering again still counts
                // as Success; other SQL errors return Fail, and exceptions that are not
                // SqlException reach the caller.
                if (e.Number == SqlErrorDuplicateKey)
                {
                    result = LedgerTaskStatus.Success;
                }
                else
                {
                    result = LedgerTaskStatus.Fail;

                    _logger.LogError("LedgerManagerSql::InitializeAsync - Initializing component id := {0} instance id := {1} exception := {2}", _componentId, _instanceId, e);
                }
            }

            return result;
        }

        public async Task AckMessagesInOrderAsync( long lastMessageProcessed, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Used only when the acked id differs from the stored NextLedgerId, to delay the next
            // in-order fetch.
            DateTime visibleAfter = DateTime.UtcNow.AddSeconds(SqlConfig.VisibleAfter.TotalSeconds);
            _logger.LogDebug("LedgerManagerSql::AckMessagesInOrderAsync - component id := {0} instance id := {1}, visible after := {2}, last message processed := {3}", 
                _componentId, _instanceId, visibleAfter, lastMessageProcessed);

            List<SqlParameter> sqlParams = new List<SqlParameter>
            {
                new SqlParameter("SubscriberId", _componentId),
                new SqlParameter("ClientId", _instanceId),
                new SqlParameter("VisibleAfter", visibleAfter),
                new SqlParameter("NextLedgerId", lastMessageProcessed)
            };

            var query = @"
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

            try
            {
                // Failures are only logged, so the caller cannot tell whether the ack was stored;
                // if it was not, LedgerId is unchanged and the same range is fetched again.
                await LedgerClientSqlHelper.ExecuteNonQueryAync(_connectionString, query, sqlParams, cancellationToken);
            }
            catch ( SqlException e)
            {
                _logger.LogError("LedgerManagerSql::AckMessagesInOrderAsync - component id := {0} instance id := {1},  exception := {2}", _componentId, _instanceId, e);
            }
        }

        /// <summary>
        /// Deletes this client's delivery rows for the given ids; rows that are not deleted can be
        /// claimed again once their lease and visibility time have passed.
        /// </summary>
        public async Task AckAnyOrderMessagesAsync(IEnumerable<long> messagesToBeAcked, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            _logger.LogDebug("LedgerManagerSql::AckAnyOrderMessagesAsync - component id := {0} instance id := {1}", _componentId, _instanceId);

            // An empty set returns here and no IN list is built with nothing in it; the sequence
            // is enumerated again below, so a materialized collection avoids repeated work.
            if (!messagesToBeAcked.Any())
            {
                return;
            }

            List<SqlParameter> sqlParams = new List<SqlParameter>
            {
                new SqlParameter("SubscriberId", _componentId),
                new SqlParameter("ClientId", _instanceId),
            };


            // The helper writes the ids into the query text instead of passing them as parameters.
            var messageIdsList = LedgerClientSqlHelper.BuildMessageAckQuery(messagesToBeAcked);

            // Because ClientId must match too, only the client that last claimed a delivery can
            // delete it; if another client reclaimed it after the lease ran out, this ack deletes
            // nothing.
            var query = string.Format(@"DELETE FROM [dbo].[LedgerDeliveries]
                WHERE [SubscriberId] = @SubscriberId AND 
                     [ClientId] = @ClientId AND
                     [LedgerId] IN ( {0} );", messageIdsList);

            try
            {
                _logger.LogDebug("LedgerManagerSql::AckAnyOrderMessagesAsync - component id := {0} instance id := {1} ACK messages := [ {2} ]", _componentId, _instanceId,
                    string.Join(", ", messagesToBeAcked));
                await LedgerClientSqlHelper.ExecuteNonQueryAync(_connectionString, query, sqlParams, cancellationToken);
            }
            catch (SqlException e )
            {
                _logger.LogError("LedgerManagerSql::AckAnyOrderMessagesAsync - component id := {0} instance id := {1} exception := {2}", _componentId, _instanceId, e);
            }
        }

        /// <summary>
        /// Returns null after a SQL error, so callers must handle null; the in-order query yields
        /// no ledger rows when the subscriber row is held by another client's unexpired lease or is
        /// not yet visible.
        /// </summary>
        public async Task<ICollection<LedgerMessage>> GetLedgerMessageAsync(CancellationToken cancellationToken = default( CancellationToken ) )
        {
            ICollection<LedgerMessage> messages = null;

            List<SqlParameter> sqlParams = new List<SqlParameter>
            {
                new SqlParameter("SubscriberId", _componentId),
                new SqlParameter("ClientId", _instanceId),
                new SqlParameter("leaseInterval", SqlConfig.LeaseTime.TotalSeconds)
            };

            // May append @VisibleAfter to sqlParams, so the same list must go to the execute call
            // below.
            var selectQuery = BuildGetMessagesQuery(sqlParams);

            try
            { 
                messages = await LedgerClientSqlHelper.ExecuteSqlAsync(_componentId, _instanceId,  _connectionString, selectQuery, sqlParams, cancellationToken);
                _logger.LogDebug("LedgerManagerSql::GetLedgerMessageAsync - component id := {0} instance id := {1} ledger ids := [ {2} ]", 
                    _componentId, _instanceId, string.Join(", ", messages.Select( x => x.Entity.LedgerId)));
            }
            catch (SqlException e)
            {
                _logger.LogError("LedgerManagerSql::GetLedgerMessageAsync - component id := {0} instance id := {1} exception := {2}", _componentId, _instanceId, e);
            }

            return messages;
        }

        private string BuildGetMessagesQuery(List<SqlParameter> sqlParams)
        {
            var selectCommandQuery = string.Empty;
            if (_ledgerSubscriberDeliveryType == LedgerSubscriberDeliveryType.AnyOrder)
            {
                selectCommandQuery = _selectCommandAnyOrder;
                // Only the any-order query uses @VisibleAfter: each claim writes it to the
                // delivery row, so an unacked message comes back after that delay. The first claim
                // already leaves Retries at 1. Every mode other than AnyOrder uses the in-order
                // query.
                sqlParams.Add(new SqlParameter("VisibleAfter", DateTime.UtcNow.AddSeconds(SqlConfig.VisibleAfter.TotalSeconds)));
            }
            else
            {
                selectCommandQuery = _selectCommandInOrder;
            }

            return selectCommandQuery;
        }

        /// <summary>
        /// context is a serialized LedgerSubscriberSqlConfiguration. With a null context, an
        /// already assigned SqlConfig is kept, and a null result in either case falls back to
        /// defaults.
        /// </summary>
        public void LoadConfig( string componentId, string context, string connectionString, LedgerSubscriberDeliveryType ledgerSubscriberDeliveryType, IEnumerable<LedgerTopic> topics)
        {
            _instanceId = Guid.NewGuid().ToString();

            _componentId = componentId;
            _connectionString = connectionString;
            _ledgerSubscriberDeliveryType = ledgerSubscriberDeliveryType;

            var serializer = new LedgerSerializer<LedgerSubscriberSqlConfiguration>(_logger);

            if (context != null)
            {
                SqlConfig = serializer.DeSerialize(context);
            }

            if (SqlConfig == null)
            {
                SqlConfig = new LedgerSubscriberSqlConfiguration();
            }

            // The same topic list fills {0} in both queries and filters Ledger rows by EntityName.
            _topicsString = LedgerClientSqlHelper.BuildTopicsQuery(topics);

            // In-order fetch: the first UPDATE claims the subscriber row only if this client holds
            // it or its lease has expired, and only once VisibleAfter has passed, and it renews
            // the lease; without a claim the batch ends. @NextLedgerId is the highest of the next
            // {1} (BatchSize) matching ids after the stored LedgerId. Example: LedgerId 10,
            // BatchSize 3 and matching ids 11, 14, 20, 25 give 20 and return rows 11, 14 and 20.
            // NextLedgerId and Retries are reset only when the batch end changes, so fetching the
            // same batch again keeps its retry count.
            _selectCommandInOrder = string.Format(@"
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
                ", _topicsString, SqlConfig.BatchSize);

            // Any-order fetch, in two phases. Inside the transaction, the locked read of the
            // subscriber's LedgerId makes concurrent fetchers wait for each other. The next {1}
            // (DeliveriesBatchSize) matching ids are copied into LedgerDeliveries as immediately
            // claimable, and the subscriber position jumps to their maximum. After the commit, up
            // to {2} (BatchSize) claimable deliveries are taken highest id first, READPAST skips
            // rows other clients have locked, and the claimed ids are joined back to Ledger.
            // Example: LeaseTime 30s and VisibleAfter 60s make an unacked delivery claimable again
            // after about 60s.
            _selectCommandAnyOrder = string.Format(@"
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
            ", _topicsString, SqlConfig.DeliveriesBatchSize, SqlConfig.BatchSize);

        }
    }

}
