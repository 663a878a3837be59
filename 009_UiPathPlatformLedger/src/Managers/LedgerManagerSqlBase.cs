/*
 * Acts as the SQL-backed base for a ledger subscriber: it builds parameterized statements, runs
 * them through LedgerClientSqlHelper and turns the results into statuses, counts or message
 * collections. LoadConfig must run first, because it sets the subscriber and client identities,
 * SqlConfig and the prebuilt select and dead-letter commands that every other method reads. Reads
 * pick an any-order or in-order statement from the delivery type, acks and lease extensions update
 * what was read, and the deferral and dead-letter methods move single ledger entries into side
 * queues. Each call opens its own connection through CreateDbConnection, and telemetry is sent
 * only after a statement succeeds.
 */
namespace UiPath.Platform.Ledger.Managers;

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;

/// <summary>
/// Base class for SQL-based ledger managers
/// </summary>
public abstract class LedgerManagerSqlBase : ILedgerSqlManager
{
    private readonly ILogger _logger;

    /// <summary>
    /// Sent as the SubscriberId parameter in every statement, and also used in telemetry properties
    /// and log lines.
    /// </summary>
    private string _componentId;
    /// <summary>
    /// Sent as the ClientId parameter; LoadConfig replaces it with a new GUID on every call, so the
    /// same subscriber id gets a fresh client identity each time it is loaded.
    /// </summary>
    private string _instanceId;

    /// <summary>
    /// Applied to each connection that CreateDbConnection creates.
    /// </summary>
    private string _connectionString;
    /// <summary>
    /// AnyOrder and BatchAnyOrder select the any-order statements in BuildGetMessagesQuery and
    /// TryExtendLeaseAsync; every other value takes the in-order path.
    /// </summary>
    private LedgerSubscriberDeliveryType _ledgerSubscriberDeliveryType;

    // SQL Commands - should be derived from configuration
    private string _selectCommandInOrder;
    /// <summary>
    /// Built once by LoadConfig from SqlConfig values, so later changes to SqlConfig do not reach
    /// this text, while the other methods read SqlConfig live.
    /// </summary>
    private string _selectCommandAnyOrder;
    /// <summary>
    /// Runs in MoveFailedMessagesToDLQAsync whatever the delivery type, and is also fixed at
    /// LoadConfig time.
    /// </summary>
    private string _moveDLQCommandAnyOrder;

    /// <summary>
    /// Null makes GetLedgerMessageAsync return an empty array and MoveFailedMessagesToDLQAsync
    /// return 0 without touching the database.
    /// </summary>
    private string _topicsString;
    private readonly DbProviderFactory _dbProviderFactory;
    private readonly ILedgerTelemetryProvider _telemetryProvider;

    /// <summary>
    /// Gets the SQL configuration from dependency injection
    /// Provides batch sizes, timeouts, and Database schema names
    /// </summary>
    public LedgerSubscriberSqlConfiguration SqlConfig { get; set; }

    /// <summary>
    /// Uses NullTelemetryProvider, so the TrackEvent and TrackMetric calls below need no null
    /// checks.
    /// </summary>
    protected LedgerManagerSqlBase(ILogger logger, DbProviderFactory dbProviderFactory)
    {
        _logger = logger;
        _dbProviderFactory = dbProviderFactory;
        _telemetryProvider = new NullTelemetryProvider();
    }

    protected LedgerManagerSqlBase(ILogger logger, DbProviderFactory dbProviderFactory, ILedgerTelemetryProvider ledgerTelemetryProvider)
    {
        _logger = logger;
        _dbProviderFactory = dbProviderFactory;
        _telemetryProvider = ledgerTelemetryProvider;
    }

    /// <summary>
    /// Initialize async
    /// </summary>
    public async Task<LedgerTaskStatus> InitializeAsync(CancellationToken cancellationToken = default)
    {
        // Only a DbException turns the result into Fail; any other exception propagates to the
        // caller.
        var result = LedgerTaskStatus.Success;
        // Reads SqlConfig, so this call needs LoadConfig (or a set SqlConfig) beforehand.
        _logger.LogInformation("LedgerManagerSql::InitializeAsync - Initializing component id := {0} instance id := {1} sql configuration := {2}", _componentId, _instanceId, SqlConfig.ToDebugLog());

        // leaseInterval is passed as a number of seconds, e.g. a LeaseTime of 2 minutes becomes
        // 120.
        var sqlParams = new[]
        {
            CreateDbParameter("SubscriberId", _componentId),
            CreateDbParameter("ClientId", _instanceId),
            CreateDbParameter("leaseInterval", SqlConfig.LeaseTime.TotalSeconds)
        };

        try
        {
            await LedgerClientSqlHelper.ExecuteNonQueryAync(CreateDbConnection, LedgerSqlQueriesInOrder.WithDbSchema(SqlConfig.DbSchema).InitializeStatement, sqlParams, cancellationToken);
        }
        catch (DbException dbEx)
        {
            result = LedgerTaskStatus.Fail;
            _logger.LogError("LedgerManagerSql::InitializeAsync - Initializing component id := {0} instance id := {1} exception := {2}", _componentId, _instanceId, dbEx);
        }

        return result;
    }

    public async Task AckMessagesInOrderAsync(long lastMessageProcessed, CancellationToken cancellationToken = default)
    {
        // The deadline is computed on the client in UTC, e.g. a VisibleAfter of 30 seconds at
        // 10:00:00 gives 10:00:30.
        var visibleAfter = DateTime.UtcNow.AddSeconds(SqlConfig.VisibleAfter.TotalSeconds);
        _logger.LogDebug("LedgerManagerSql::AckMessagesInOrderAsync - component id := {0} instance id := {1}, visible after := {2}, last message processed := {3}", _componentId, _instanceId, visibleAfter, lastMessageProcessed);

        var sqlParams = new[]
        {
            CreateDbParameter("SubscriberId", _componentId),
            CreateDbParameter("ClientId", _instanceId),
            CreateDbParameter("VisibleAfter", visibleAfter),
            CreateDbParameter("NextLedgerId", lastMessageProcessed)
        };

        // Holds statement text, not a connection, despite its name.
        var sqlConnection = default(string);
        // With dead-lettering off, the plain ack statement is used; with it on,
        // RetriesThresholdDlq is formatted into the dead-lettering variant of the statement.
        if (!SqlConfig.DlqOptions.Enabled)
        {
            sqlConnection = LedgerSqlQueriesInOrder.WithDbSchema(SqlConfig.DbSchema).UpdateAckStatement;
        }
        else
        {
            sqlConnection = string.Format(
                LedgerSqlQueriesInOrder.WithDbSchema(SqlConfig.DbSchema).UpdateAckStatementWithDeadLettering,
                SqlConfig.DlqOptions.RetriesThresholdDlq);
        }

        try
        {
            // The telemetry event records lastMessageProcessed only when the update did not throw
            // a DbException.
            await LedgerClientSqlHelper.ExecuteNonQueryAync(CreateDbConnection, sqlConnection, sqlParams, cancellationToken);

            _telemetryProvider.TrackEvent("Ledger.Subscriber.InOrderAckId",
                                new Dictionary<string, string>
                                {
                                    {"Ledger.Subscriber.LastProcesssedId", lastMessageProcessed.ToString() },
                                    {"Ledger.Subscriber.SubscriberId", _componentId},
                                    {"Ledger.Subscriber.SubscriberInstanceId", _instanceId}
                                },
                                null);
        }
        catch (DbException ex)
        {
            // A DbException is logged and swallowed, so callers cannot tell a failed ack from a
            // successful one.
            _logger.LogError("LedgerManagerSql::AckMessagesInOrderAsync - component id := {0} instance id := {1},  exception := {2}", _componentId, _instanceId, ex);
        }
    }

    public async Task AckAnyOrderMessagesAsync(IEnumerable<long> messagesToBeAcked, CancellationToken cancellationToken = default)
    {
        _logger.LogDebug("LedgerManagerSql::AckAnyOrderMessagesAsync - component id := {0} instance id := {1}", _componentId, _instanceId);

        // An empty sequence runs no statement and sends no telemetry.
        if (messagesToBeAcked.Any())
        {
            var parameters = new[]
            {
                CreateDbParameter("SubscriberId", _componentId),
                CreateDbParameter("ClientId", _instanceId),
            };

            // messagesToBeAcked is enumerated here and again by Any, string.Join and Count, so its
            // content has to stay the same across those passes.
            var ids = LedgerClientSqlHelper.BuildMessageAckQuery(messagesToBeAcked);

            // The id list is formatted into the statement text, while the subscriber and client
            // ids remain bound parameters.
            var sqlConnection = string.Format(
                LedgerQueriesSqlAnyOrder.WithDbSchema(SqlConfig.DbSchema).UpdateAckStatement,
                ids);

            try
            {
                _logger.LogDebug("LedgerManagerSql::AckAnyOrderMessagesAsync - component id := {0} instance id := {1} ACK messages := [ {2} ]", _componentId, _instanceId, string.Join(", ", messagesToBeAcked));
                await LedgerClientSqlHelper.ExecuteNonQueryAync(CreateDbConnection, sqlConnection, parameters, cancellationToken);
                // The metric value is the number of ids in the request, not a count of rows the
                // database changed.
                _telemetryProvider.TrackMetric("Ledger.Subscriber.AnyOrderAckCount",
                                                                    messagesToBeAcked.Count(),
                                                                    new Dictionary<string, string>
                                                                    {
                                                                        { "Ledger.Subscriber.SubscriberId", _componentId },
                                                                        { "Ledger.Subscriber.SubscriberInstanceId", _instanceId }
                                                                    });
            }
            catch (DbException ex)
            {
                _logger.LogError("LedgerManagerSql::AckAnyOrderMessagesAsync - component id := {0} instance id := {1} exception := {2}", _componentId, _instanceId, ex);
            }
        }
    }

    public async Task<ICollection<LedgerMessage>> GetLedgerMessageAsync(CancellationToken cancellationToken = default)
    {
        // table to filter only existing topics or empty list of topics if the client configured topics not found in the DB
        if (_topicsString == null)
        {
            // Returning an empty array instead of null lets callers tell "nothing to read" apart
            // from the null that follows a DbException below.
            return Array.Empty<LedgerMessage>();
        }

        ICollection<LedgerMessage> ledgerMessages = null;

        // The lease for reads covers both lease and ack time, e.g. 60 s + 30 s gives 90.
        var sqlParams = new List<DbParameter>
        {
            CreateDbParameter("SubscriberId", _componentId),
            CreateDbParameter("ClientId", _instanceId),
            CreateDbParameter("leaseInterval", SqlConfig.LeaseTime.TotalSeconds + SqlConfig.AckTime.TotalSeconds)
        };

        // Must run before the query executes, because for any-order delivery it appends the
        // VisibleAfter parameter to sqlParams.
        var sqlConnection = BuildGetMessagesQuery(sqlParams);

        try
        {
            ledgerMessages = await LedgerClientSqlHelper.ExecuteSqlAsync(CreateDbConnection, _componentId, _instanceId, sqlConnection, sqlParams, cancellationToken);

            _logger.LogDebug("LedgerManagerSql::GetLedgerMessageAsync - component id := {0} instance id := {1} ledger ids := [ {2} ]", _componentId, _instanceId, string.Join(", ", ledgerMessages.Select(x => x.Entity.LedgerId)));

            // A read that returns no rows sends no ReadCount metric.
            if (ledgerMessages.Count > 0)
            {
                _telemetryProvider.TrackMetric("Ledger.Subscriber.ReadCount",
                                               ledgerMessages.Count,
                                               new Dictionary<string, string>
                                               {
                                                    { "Ledger.Subscriber.SubscriberId", _componentId },
                                                    { "Ledger.Subscriber.SubscriberInstanceId", _instanceId }
                                               });
            }
        }
        catch (DbException ex)
        {
            _logger.LogError("LedgerManagerSql::GetLedgerMessageAsync - component id := {0} instance id := {1} exception := {2}", _componentId, _instanceId, ex);
        }

        // Null when a DbException was caught; any other exception propagates.
        return ledgerMessages;
    }

    /// <summary>
    /// Looks messages up by deferral id and subscriber only; the client id is not a filter here.
    /// </summary>
    public async Task<ICollection<LedgerMessage>> GetLedgerDeferredMessageAsync(string deferralId, CancellationToken cancellationToken = default)
    {
        ICollection<LedgerMessage> ledgerMessages = null;
        var sqlConnection = LedgerSqlQueriesInOrder.WithDbSchema(SqlConfig.DbSchema).GetDeferredMessagesStatement;
        var sqlParams = new[]
        {
            CreateDbParameter("DeferralId", deferralId),
            CreateDbParameter("SubscriberId", _componentId)
        };

        try
        {
            // Uses the helper overload without component and instance ids, unlike
            // GetLedgerMessageAsync.
            ledgerMessages = await LedgerClientSqlHelper.ExecuteSqlAsync(CreateDbConnection, sqlConnection, sqlParams, cancellationToken);
        }
        catch (Exception ex)
        {
            // Every exception is caught here, so the method returns null on any failure.
            _logger.LogError(ex, "LedgerManagerSql::GetLedgerMessageAsync - component id := {0} instance id := {1} exception := {2}", _componentId, _instanceId, ex);
        }

        return ledgerMessages;
    }

    public async Task<HashSet<string>> GetDeadLetterQueuePartitionsAsync(CancellationToken cancellationToken = default)
    {
        // Remains null if the query throws, so callers have to handle null as well as an empty
        // set.
        HashSet<string> partitions = null;
        var sqlConnection = LedgerSqlQueriesInOrder.WithDbSchema(SqlConfig.DbSchema).GetDeadLetterQueuePartitionsStatement;
        var sqlParams = new[]
        {
            CreateDbParameter("SubscriberId", _componentId)
        };

        try
        {
            // The result is a HashSet, so duplicate partition names from the query collapse into
            // one entry.
            partitions = await LedgerClientSqlHelper.ExecuteSqlReturnStringsAsync(CreateDbConnection, sqlConnection, sqlParams, 30, cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "LedgerManagerSql::GetDeadLetterQueuePartitionsAsync - component id := {0} instance id := {1} exception := {2}", _componentId, _instanceId, ex);
        }

        return partitions;
    }

    /// <summary>
    /// True only when the statement finished without an exception; the number of affected rows is
    /// not checked.
    /// </summary>
    public async Task<bool> AckDeferredMessagesInOrderAsync(string deferralId, CancellationToken cancellationToken = default)
    {
        var parameters = new[]
        {
            CreateDbParameter("DeferralId", deferralId),
            CreateDbParameter("SubscriberId", _componentId)
        };

        try
        {
            var sqlConnection = LedgerSqlQueriesInOrder.WithDbSchema(SqlConfig.DbSchema).AckDeferredMessagesStatement;
            await LedgerClientSqlHelper.ExecuteNonQueryAync(CreateDbConnection, sqlConnection, parameters, cancellationToken);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "LedgerManagerSql::AckDeferredMessagesInOrderAsync - component id := {0} instance id := {1} exception := {2}", _componentId, _instanceId, ex);
        }

        return false;
    }

    /// <summary>
    /// Records a deferral of one ledger entry for this subscriber; returns false instead of
    /// throwing on any error.
    /// </summary>
    public async Task<bool> AddToDeferredQueueAsync(long ledgerId, string deferralId, CancellationToken cancellationToken = default)
    {
        var parameters = new[]
        {
            CreateDbParameter("LedgerId", ledgerId),
            CreateDbParameter("DeferralId", deferralId),
            CreateDbParameter("SubscriberId", _componentId)
        };

        try
        {
            var sqlConnection = LedgerSqlQueriesInOrder.WithDbSchema(SqlConfig.DbSchema).AddToDeferredQueueStatement;
            await LedgerClientSqlHelper.ExecuteNonQueryAync(CreateDbConnection, sqlConnection, parameters, cancellationToken);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "LedgerManagerSql::AddToDeferredQueueAsync - component id := {0} instance id := {1} exception := {2}", _componentId, _instanceId, ex);
        }

        return false;
    }

    /// <summary>
    /// Unlike the deferral methods, this also passes ClientId, so the dead-letter row is tied to
    /// this client instance.
    /// </summary>
    public async Task<bool> AddToDeadLetterQueueAsync(long ledgerId, string partitionId, CancellationToken cancellationToken = default)
    {
        var parameters = new[]
        {
            CreateDbParameter("LedgerId", ledgerId),
            CreateDbParameter("PartitionId", partitionId),
            CreateDbParameter("SubscriberId", _componentId),
            CreateDbParameter("ClientId", _instanceId)
        };

        try
        {
            var sqlConnection = LedgerSqlQueriesInOrder.WithDbSchema(SqlConfig.DbSchema).AddToDeadLetterQueueStatement;
            await LedgerClientSqlHelper.ExecuteNonQueryAync(CreateDbConnection, sqlConnection, parameters, cancellationToken);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "LedgerManagerSql::AddToDeadLetterQueueAsync - component id := {0} instance id := {1} exception := {2}", _componentId, _instanceId, ex);
        }

        return false;
    }

    public async Task<int> MoveFailedMessagesToDLQAsync(CancellationToken cancellationToken = default)
    {
        var count = 0;

        // Returns 0 both when dead-lettering is disabled and, below, when no topics string was
        // built, so 0 does not mean the scan ran.
        if (!SqlConfig.DlqOptions.Enabled)
        {
            return count;
        }

        // table to filter only existing topics or empty list of topics if the client configured topics not found in the DB
        if (_topicsString == null)
        {
            return 0;
        }

        var parameters = new[]
        {
            CreateDbParameter("SubscriberId", _componentId),
            CreateDbParameter("ClientId", _instanceId)
        };

        try
        {
            // The count comes from the helper's result, and the statement is the one prebuilt in
            // LoadConfig with BatchSizeDlq, topics and RetriesThresholdDlq baked in.
            count = await LedgerClientSqlHelper.ExecuteSqlReturnCountAsync(CreateDbConnection, _moveDLQCommandAnyOrder, parameters, 30, cancellationToken);
            _logger.LogDebug("LedgerManagerSql::MoveFailedMessagesToDLQAsync - component id := {0} instance id := {1} moved messages count := [ {2} ]", _componentId, _instanceId, count);

            // Only a nonzero move is reported to telemetry.
            if (count > 0)
            {
                _telemetryProvider.TrackMetric("Ledger.DeadLetter.Count",
                                               count,
                                               new Dictionary<string, string>
                                               {
                                                   { "Ledger.Subscriber.SubscriberId", _componentId },
                                                   { "Ledger.Subscriber.SubscriberInstanceId", _instanceId }
                                               });
            }
        }
        catch (DbException ex)
        {
            _logger.LogError("LedgerManagerSql::MoveFailedMessagesToDLQAsync - component id := {0} instance id := {1} exception := {2}", _componentId, _instanceId, ex);
        }

        return count;
    }

    public async Task<bool> TryExtendLeaseAsync(long ledgerId, CancellationToken cancellationToken = default)
    {
        var parameters = new[]
        {
            CreateDbParameter("SubscriberId", _componentId),
            CreateDbParameter("ClientId", _instanceId),
            CreateDbParameter("leaseInterval", SqlConfig.LeaseTime.TotalSeconds)
        };
        // Holds statement text; the branch below picks which one.
        var sqlConnection = string.Empty;

        // Any-order leases are per message, so LedgerId is appended; an array has a fixed size,
        // hence the round trip through a list.
        if (_ledgerSubscriberDeliveryType == LedgerSubscriberDeliveryType.AnyOrder || _ledgerSubscriberDeliveryType == LedgerSubscriberDeliveryType.BatchAnyOrder)
        {
            sqlConnection = LedgerQueriesSqlAnyOrder.WithDbSchema(SqlConfig.DbSchema).ExtendLeaseStatement;

            var list = parameters.ToList();
            list.Add(CreateDbParameter("LedgerId", ledgerId));
            parameters = list.ToArray();
        }
        else
        {
            // The in-order statement binds only subscriber, client and lease interval, so ledgerId
            // is not used on this path.
            sqlConnection = LedgerSqlQueriesInOrder.WithDbSchema(SqlConfig.DbSchema).ExtendLeaseStatement;
        }

        try
        {
            // The AckTime seconds are truncated to an int, e.g. 30.9 becomes 30; any count above
            // zero maps to true, zero to false.
            return await LedgerClientSqlHelper.ExecuteSqlReturnCountAsync(CreateDbConnection, sqlConnection, parameters, (int)SqlConfig.AckTime.TotalSeconds, cancellationToken) > 0;
        }
        catch (Exception ex)
        {
            // Every exception, including cancellation, ends up here and returns false.
            _logger.LogError(ex, "LedgerManagerSql::TryExtendLeaseAsync - component id := {0} instance id := {1},  exception := {2}", _componentId, _instanceId, ex);
        }

        return false;
    }

    /// <summary>
    /// Builds the SQL query for getting messages based on the subscriber delivery type AnyOrder or InOrder.
    /// </summary>
    /// <param name="sqlParams">The SQL parameters.</param>
    /// <returns>The SQL query string based on the subscriber delivery type.</returns>
    private string BuildGetMessagesQuery(List<DbParameter> sqlParams)
    {
        // Mutates the caller's list: only the any-order path adds a parameter, and it does so on
        // every call.
        var sqlConnection = default(string);
        if (_ledgerSubscriberDeliveryType == LedgerSubscriberDeliveryType.AnyOrder || _ledgerSubscriberDeliveryType == LedgerSubscriberDeliveryType.BatchAnyOrder)
        {
            sqlConnection = _selectCommandAnyOrder;
            // For any-order reads the VisibleAfter deadline is computed at query time in UTC,
            // matching the ack path.
            sqlParams.Add(CreateDbParameter("VisibleAfter", DateTime.UtcNow.AddSeconds(SqlConfig.VisibleAfter.TotalSeconds)));
        }
        else
        {
            sqlConnection = _selectCommandInOrder;
        }

        return sqlConnection;
    }

    /// <summary>
    /// Loads the configuration from dependency injection
    /// and uses the injected SqlConfig instead of hardcoded metadata
    /// </summary>
    /// <param name="componentId">The subscriber/client identifier.</param>
    /// <param name="connectionString">The Database connection string.</param>
    /// <param name="ledgerSubscriberDeliveryType">The delivery type (InOrder or AnyOrder).</param>
    /// <param name="configuration">The SQL configuration from dependency injection.</param>
    /// <param name="topics">The topics this client is interested in.</param>
    public void LoadConfig(string componentId, string connectionString, LedgerSubscriberDeliveryType ledgerSubscriberDeliveryType, LedgerSubscriberSqlConfiguration configuration, IEnumerable<LedgerTopic> topics)
    {
        //Set Instance Id to be unique for access to Database
        _instanceId = Guid.NewGuid().ToString();
        _componentId = componentId;
        _connectionString = connectionString;
        _ledgerSubscriberDeliveryType = ledgerSubscriberDeliveryType;

        // Use the injected configuration instead of hardcoded metadata
        SqlConfig = configuration;

        // A null result here makes reads and DLQ moves return early; the same string is formatted
        // into all three commands below.
        _topicsString = LedgerClientSqlHelper.BuildTopicsQuery(topics);

        // Build SQL commands using configuration instead of hardcoded values
        _selectCommandInOrder = string.Format(
                LedgerSqlQueriesInOrder.WithDbSchema(SqlConfig.DbSchema).SelectCommandTemplate(GetTopicDbColumn()),
                _topicsString,
                SqlConfig.BatchSize);

        // Placeholder order is topics, DeliveriesBatchSize, BatchSize and lock timeout in
        // milliseconds, e.g. a 5 second LockTimeout becomes 5000.
        _selectCommandAnyOrder = string.Format(
            LedgerQueriesSqlAnyOrder.WithDbSchema(SqlConfig.DbSchema).SelectCommandTemplate(GetTopicDbColumn()),
            _topicsString,
            SqlConfig.DeliveriesBatchSize,
            SqlConfig.BatchSize,
            SqlConfig.LockTimeout.TotalMilliseconds);

        // Unlike the select templates, the batch size comes before the topics here, so the
        // argument order differs from the two commands above.
        _moveDLQCommandAnyOrder = string.Format(
            LedgerQueriesSqlAnyOrder.WithDbSchema(SqlConfig.DbSchema).DlqScanQueryCommandTemplate,
            SqlConfig.DlqOptions.BatchSizeDlq,
            _topicsString,
            SqlConfig.DlqOptions.RetriesThresholdDlq);
    }

    /// <summary>
    /// Virtual so derived classes can change how connections are made; it is passed as a factory to
    /// the helper, which gets a new, unopened connection on each call.
    /// </summary>
    protected virtual DbConnection CreateDbConnection()
    {
        // Each call creates a fresh connection object; this method does not open it.
        var connection = _dbProviderFactory.CreateConnection();
        connection.ConnectionString = _connectionString;

        return connection;
    }

    /// <summary>
    /// Names are given without a provider prefix, and the value is assigned as is, so null inputs
    /// reach the provider unchanged.
    /// </summary>
    protected virtual DbParameter CreateDbParameter(string name, object value)
    {
        var parameter = _dbProviderFactory.CreateParameter();
        parameter.ParameterName = name;
        parameter.Value = value;

        return parameter;
    }

    /// <summary>
    /// Configures how event entity name is derived from an incoming ledger message.
    /// Some implementations use the EventName property for universal topics. Others use EntityName.. 
    /// </summary>
    private string GetTopicDbColumn()
    {
        // The returned column name is inserted into both select templates in LoadConfig, so
        // changing the flag afterwards affects nothing until LoadConfig runs again.
        if (SqlConfig.UseEventNameAsTopicName)
        {
            return "EventName";
        }

        return "EntityName";
    }
}
