/*
 * Runs a timer-driven cleanup of old ledger rows for one component. StartAsync checks that the
 * cleaner is enabled and not yet started, reads CleanerConfig from Context, sets _started and
 * starts a loop that waits PollInterval per tick. On each tick the loop runs the cached cleanup
 * SQL with BatchSize and MessageStorageBeforeCleanupInDays, repeating until a batch deletes
 * nothing, then logs and reports the total. StopAsync cancels the shared token, waits for the loop
 * and clears _started. The batch loop checks the token and IsStarted only between batches.
 */
using System.Data.Common;

using Microsoft.Extensions.Logging;

using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.Managers
{
    public class LedgerCleanerSqlBase : LedgerDisposableComponent, ILedgerCleaner
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Created uncancelled, so the first StartAsync starts the loop only because _timer is
        /// still null. Each restart replaces this source, and the loop reads its token once when it
        /// begins.
        /// </summary>
        private CancellationTokenSource _stoppingCts = new CancellationTokenSource();
        /// <summary>
        /// Volatile because the scan loop reads it on a timer thread while StartAsync and StopAsync
        /// write it.
        /// </summary>
        protected volatile bool _started;
        private PeriodicTimer _timer;
        private Task _scanLedgerTask;
        private readonly DbProviderFactory _dbProviderFactory;
        private readonly ILedgerTelemetryProvider _telemetryProvider;

        public LedgerCleanerSqlBase(ILogger logger, DbProviderFactory dbProviderFactory)
        {
            _logger = logger;
            _dbProviderFactory = dbProviderFactory;
            // With no provider given, NullTelemetryProvider is used, so the metric call in the
            // scan needs no null check.
            _telemetryProvider = new NullTelemetryProvider();
            // A fresh GUID per instance tells apart the log lines of instances that share one
            // ComponentId.
            InstanceId = Guid.NewGuid().ToString();
        }

        public LedgerCleanerSqlBase(ILogger logger, DbProviderFactory dbProviderFactory, ILedgerTelemetryProvider ledgerTelemetryProvider)
        {
            _logger = logger;
            _dbProviderFactory = dbProviderFactory;
            _telemetryProvider = ledgerTelemetryProvider;
            InstanceId = Guid.NewGuid().ToString();
        }

        public string ComponentId { get; set; }

        public string InstanceId { get; }

        /// <summary>
        /// Read by CreateDbConnection for every batch, so a change takes effect on the next batch.
        /// </summary>
        public string ConnectionString { get; set; }

        public bool EstablishNewConnection { get; set; }

        /// <summary>
        /// Deserialized into CleanerConfig on each StartAsync. When it is null, CleanerConfig keeps
        /// the value it was given, or gets a default if it has none.
        /// </summary>
        public string Context { get; set; }

        /// <summary>
        /// Must be true for StartAsync. Clearing it while running makes IsStarted false, which ends
        /// the batch loop and makes StopAsync throw.
        /// </summary>
        public bool Enabled { get; set; }

        public LedgerCleanerConfig CleanerConfig { get; set; }

        /// <summary>
        /// Returns Success once the loop is started, without waiting for a tick. A second call
        /// without StopAsync throws from the status check.
        /// </summary>
        public async Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken = default)
        {
            await ValidateCleanerStatusAsync();
            _logger.LogInformation("StartAsync - Starting cleaner component id := {0} instance id := {1}", ComponentId, InstanceId);
            LoadConfig(this.ComponentId, Context, ConnectionString);
            _started = true;

            if (_timer == null || _stoppingCts.IsCancellationRequested)
            {
                // The timer and scan loop are created on the first start, and again with a new
                // token on a start after a stop, whose cancelled token ended the old loop.
                _timer?.Dispose();
                _stoppingCts = new CancellationTokenSource();
                _timer = new PeriodicTimer(CleanerConfig.PollInterval);
                _scanLedgerTask = ScanLedgerAsync();
            }
            _logger.LogInformation("StartAsync - Started cleaner component id := {0} instance id := {1}", ComponentId, InstanceId);
            return LedgerTaskStatus.Success;
        }

        private async Task ScanLedgerAsync()
        {
            // Cancelling _stoppingCts makes WaitForNextTickAsync throw OperationCanceledException.
            // Nothing catches it here, so the scan task ends cancelled rather than throwing on
            // StopAsync. The loop keeps its own timer and token, so an old loop still ending does
            // not take over those of a later start.
            var timer = _timer;
            var stoppingToken = _stoppingCts.Token;
            // The first scan runs one PollInterval after start, not at once. WaitForNextTickAsync
            // returns false once the timer is disposed, which also ends the loop.
            while (!stoppingToken.IsCancellationRequested && await timer.WaitForNextTickAsync(stoppingToken))
            {
                if (stoppingToken.IsCancellationRequested)
                {
                    return;
                }

                // Awaited, so scans never overlap. PeriodicTimer merges ticks missed during a long
                // scan into at most one pending tick.
                await ScanLedgerForOldMessagesAsync(stoppingToken);
            }
        }

        /// <summary>
        /// Throws LedgerInvalidOperation with code ComponentDisabled both when the cleaner is
        /// disabled and when it is already started. The log text says disabled in either case.
        /// </summary>
        private Task<LedgerTaskStatus> ValidateCleanerStatusAsync()
        {
            if (!Enabled || _started)
            {
                _logger.LogError("LedgerCleanerBase::StartAsync - exception on  attempting to start disabled cleaner component id := {0} instance id := {1}", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerCleanerBase::StartAsync - Attempting to start disabled cleaner component id := {0} instance id := {1}", LedgerInvalidOperationCode.ComponentDisabled, ComponentId, InstanceId);
            }

            return Task.FromResult(LedgerTaskStatus.Success);
        }

        /// <summary>
        /// Drains old rows batch by batch within one tick and reports one summary. Example: batches
        /// with ids 1–100 and 101–200, then an empty batch, give count 200, first 1, last 200, and
        /// one log line plus one metric. A null result after a DbException ends the loop like an
        /// empty batch. Cancellation or a stop mid-drain ends the loop with no summary. Any
        /// exception is logged and swallowed, so the timer loop keeps running.
        /// </summary>
        private async Task ScanLedgerForOldMessagesAsync(CancellationToken cancellationToken = default)
        {
            _logger.LogDebug("ScanLedgerForOldMessagesAsync -  component id := {0} instance id := {1}", ComponentId, InstanceId);
            if (!IsStarted() || cancellationToken.IsCancellationRequested)
            {
                return;
            }

            try
            {
                int count = 0;
                long firstLedgerId = 0;
                long lastLedgerId = 0;
                var continueReading = false;
                do
                {
                    continueReading = false;
                    var cancelledLedgerMessages = await CleanUpAndGetCleanedLedgerMessagesAsync(cancellationToken).ConfigureAwait(false);
                    if (cancelledLedgerMessages == null || !cancelledLedgerMessages.Any())
                    {
                        _logger.LogDebug("ScanLedgerForOldMessagesAsync - component id := {0} instance id := {1}, no more messages to read, rescheduling scan for {2}", ComponentId, InstanceId, CleanerConfig.PollInterval);
                        if (count != 0)
                        {
                            _logger.LogInformation("ScanLedgerForOldMessagesAsync - component id := {0} instance id := {1}, Cleaned up {2} messages starting from first LedgerId - {3} to last LedgerId - {4} ", ComponentId, InstanceId, count, firstLedgerId, lastLedgerId);
                            _telemetryProvider.TrackMetric("Ledger.Cleaner.CleanedMessageCount", count, new Dictionary<string, string>()
                            {
                                { "Ledger.Cleaner.FirstLedgerId", firstLedgerId.ToString() },
                                { "Ledger.Cleaner.LastLedgerId", lastLedgerId.ToString() }
                            });
                        }
                    }
                    else
                    {
                        _logger.LogDebug("ScanLedgerForOldMessagesAsync - component id := {0} instance id := {1}, continue to read more messages", ComponentId, InstanceId);
                        continueReading = true;
                        count += cancelledLedgerMessages.Count;
                        // Zero means no batch has been seen yet in this drain.
                        if (firstLedgerId == 0)
                        {
                            firstLedgerId = cancelledLedgerMessages.First().Entity.LedgerId;
                        }

                        lastLedgerId = cancelledLedgerMessages.Last().Entity.LedgerId;
                    }
                }
                while (continueReading && IsStarted() && !cancellationToken.IsCancellationRequested);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "ScanLedgerForOldMessagesAsync unhandled exception - component id := {0} instance id := {1}", ComponentId, InstanceId);
            }
        }

        /// <summary>
        /// Fills {0} with BatchSize and {1} with MessageStorageBeforeCleanupInDays; for example,
        /// 500 and 30 delete at most 500 rows older than 30 days. It then runs the SQL through
        /// LedgerClientSqlHelper, with CreateDbConnection as the connection factory. A DbException
        /// is logged and null is returned; other exceptions reach the caller.
        /// </summary>
        public async Task<ICollection<LedgerMessage>> CleanUpAndGetCleanedLedgerMessagesAsync(CancellationToken cancellationToken = default)
        {
            ICollection<LedgerMessage> cancelledLedgerMessages = null;
            var queryString = string.Format(LedgerCleanerQueries.WithDbSchema(CleanerConfig.DbSchema).LedgerCleanupStatement, CleanerConfig.BatchSize, CleanerConfig.MessageStorageBeforeCleanupInDays);
            try
            {
                cancelledLedgerMessages = await LedgerClientSqlHelper.ExecuteSqlAsync(CreateDbConnection, queryString, cancellationToken: cancellationToken);
                _logger.LogDebug("LedgerCleaner::CleanUpAndGetCleanedLedgerMessagesAsync - component id := {0} instance id := {1}. Cleaned {2} messages with ledger ids := [ {3} ]", ComponentId, InstanceId, cancelledLedgerMessages.Count, string.Join(", ", cancelledLedgerMessages.Select(x => x.Entity.LedgerId.ToString() + x.Entity.EntityId)));
            }
            catch (DbException e)
            {
                _logger.LogError(e, "LedgerCleaner::CleanUpAndGetCleanedLedgerMessagesAsync - component id := {0} instance id := {1}", ComponentId, InstanceId);
            }

            return cancelledLedgerMessages;
        }

        /// <summary>
        /// Throws when the cleaner is not started or is disabled. After cancelling the token, it
        /// waits for whichever comes first: the scan loop ending or the caller's token being
        /// cancelled. Task.WhenAny does not throw when the delay is cancelled, and with no caller
        /// token the wait lasts until the loop ends.
        /// </summary>
        public virtual async Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("LedgerCleanerBase::StopAsync - Stopping cleaner component id := {0} instance id := {1}", ComponentId, InstanceId);
            if (!IsStarted())
            {
                _logger.LogError("LedgerCleanerBase::StopAsync - exception on  attempting to stop disabled cleaner component id := {0} instance id := {1}", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerCleanerBase::StopAsync - Attempting to stop disabled cleaner component id := {0} instance id := {1}", LedgerInvalidOperationCode.ComponentDisabled, ComponentId, InstanceId);
            }

            try
            {
                _stoppingCts?.Cancel();
            }
            finally
            {
                if (_scanLedgerTask != null)
                {
                    await Task.WhenAny(_scanLedgerTask, Task.Delay(-1, cancellationToken));
                }
            }

            _logger.LogInformation("StopAsync - Stopping subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
            // A later StartAsync replaces the cancelled _stoppingCts and _timer and starts a new loop.
            _started = false;
            _logger.LogInformation("LedgerCleanerBase::StopAsync - Stopped cleaner component id := {0} instance id := {1}", ComponentId, InstanceId);
            return LedgerTaskStatus.Success;
        }

        /// <summary>
        /// Each call returns a new, unopened connection from the provider factory with
        /// ConnectionString applied. It is virtual so a subclass can supply its own connection.
        /// </summary>
        protected virtual DbConnection CreateDbConnection()
        {
            var conn = _dbProviderFactory.CreateConnection();
            conn.ConnectionString = ConnectionString;
            return conn;
        }

        /// <summary>
        /// ComponentId and ConnectionString are written back with their own values. If Deserialize
        /// returns null, CleanerConfig falls back to a new default, even when one had been set.
        /// </summary>
        private void LoadConfig(string componentId, string context, string connectionString)
        {
            this.ComponentId = componentId;
            this.ConnectionString = connectionString;
            var cfgSerializer = new LedgerSerializer<LedgerCleanerConfig>(_logger);
            if (context != null)
            {
                CleanerConfig = cfgSerializer.Deserialize(context);
            }

            if (CleanerConfig == null)
            {
                CleanerConfig = new LedgerCleanerConfig();
            }
        }

        /// <summary>
        /// Both must hold, so clearing Enabled halts scanning without a call to StopAsync.
        /// </summary>
        protected bool IsStarted()
        {
            return _started && Enabled;
        }

        /// <summary>
        /// Disposes without cancelling or awaiting the loop. A pending wait on the disposed timer
        /// returns false, which ends the loop.
        /// </summary>
        protected override void DisposeResources()
        {
            _timer?.Dispose();
            _stoppingCts?.Dispose();
        }
    }
}
