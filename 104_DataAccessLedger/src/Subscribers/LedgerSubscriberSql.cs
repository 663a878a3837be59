/*
 * Polls a SQL-backed ledger through an injected manager, passes each batch to the base class's
 * OnMessageReceived, and then acknowledges the handled messages. StartAsync configures and
 * initializes the manager, then starts a one-shot timer that runs ScanLedgerAsync at once. Each
 * scan disarms the timer and reads a batch. It delivers the batch either in order, halting at a
 * failure under AckOnSuccess, or concurrently, and then acks through the manager. A counter of
 * running scans lets StopAsync block until in-flight scans finish before it disposes the timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Interfaces;
using Microsoft.Extensions.Logging;

namespace DataAccess.Ledger.Subscribers
{
    public sealed class LedgerSubscriberSql : LedgerSubscriberBase
    {
        /// <summary>
        /// Created with an infinite period, so it fires only once for each Change call.
        /// </summary>
        private Timer _timer;
        private readonly ILogger _logger;
        private ILedgerSqlManager _manager;
        /// <summary>
        /// Means "nothing to acknowledge": it is the starting in-order ack position and the
        /// per-message result that HandleAnyOrderMessagesAsync filters out.
        /// </summary>
        private const int EntityNotAcked = -1;
        /// <summary>
        /// StopAsync polls the scan count at this interval. For example, three polls before the
        /// count reaches zero log waits of 0, 200 and 400 ms.
        /// </summary>
        private const int SubscriberStopWaitTimeBetweenRetriesInMs = 200;
        /// <summary>
        /// Changed only through Interlocked. Recursive reads nest, so one chain of batches can hold
        /// the count above one.
        /// </summary>
        private long _numberOfConcurrentRequests;

        public LedgerSubscriberSql(ILedgerSqlManager manager, ILogger<LedgerSubscriberSql> logger) :
            base(logger)
        {
            _manager = manager;
            _logger = logger;
            _numberOfConcurrentRequests = 0;
        }

        /// <summary>
        /// The base start runs first. If manager initialization fails, the status is returned
        /// without setting _started or creating the timer.
        /// </summary>
        public override async Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken = default)
        {
            await base.StartAsync(cancellationToken);
            _logger.LogInformation(
                "LedgerSubscriberSql::StartAsync - Starting subscriber component id := {0} instance id := {1} topics := {2}",
                ComponentId, InstanceId, GetTopicsLog());

            // Must come before InitializeAsync, so the manager holds the component, context,
            // connection, delivery type and topics when it initializes.
            _manager.LoadConfig(
                ComponentId,
                Context,
                ConnectionString,
                LedgerSubscriberDeliveryType,
                Topics);

            var status = await _manager.InitializeAsync(cancellationToken);
            if (status != LedgerTaskStatus.Success)
                return status;
            _started = true;
            // Due time zero with an infinite period runs the first scan at once. The async lambda
            // is void-returning, so the timer does not wait for the scan to finish.
            _timer = new Timer(async x =>
            {
                await ScanLedgerAsync(x);
            },null, TimeSpan.Zero, Timeout.InfiniteTimeSpan);
            
            _logger.LogInformation(
                "LedgerSubscriberSql::StartAsync - Started subscriber component id := {0} instance id := {1}",
                ComponentId, InstanceId);
            return status;
        }

        /// <summary>
        /// Blocks the calling thread with Thread.Sleep while scans are running, then returns an
        /// already-completed Success.
        /// </summary>
        public override Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken = default)
        {
            base.StopAsync(cancellationToken);
            
            _logger.LogInformation(
                "LedgerSubscriberSql::StopAsync - Stopping subscriber component id := {0} instance id := {1}",
                ComponentId, InstanceId);

            var waitTimeInMs = 0;

            // Clearing _started first makes new timer callbacks return at the IsStarted check,
            // before they increment the counter, so the wait below can reach zero.
            _started = false;
            while (Interlocked.Read(ref _numberOfConcurrentRequests) != 0)
            {
                _logger.LogInformation(
                    "LedgerSubscriberSql::StopAsync - waiting to finish subscriber id {0} , waiting {1}, outstanding requests count {2}",
                    InstanceId, waitTimeInMs, Interlocked.Read(ref _numberOfConcurrentRequests));

                waitTimeInMs += SubscriberStopWaitTimeBetweenRetriesInMs;
                Thread.Sleep(SubscriberStopWaitTimeBetweenRetriesInMs);
            }
            
            // Disposed only after the wait, once no scan is inside its counted section.
            _timer?.Dispose();
            
            _logger.LogInformation(
                "LedgerSubscriberSql::StopAsync - Stopped subscriber component id := {0} instance id := {1}",
                ComponentId, InstanceId);
            return Task.FromResult(LedgerTaskStatus.Success);
        }

        /// <summary>
        /// Only the timer is released; the manager is not disposed here.
        /// </summary>
        protected override void DisposeResources()
        {
            _timer?.Dispose();
        }

        /// <summary>
        /// Reads batches until one comes back empty or a read fails. From the timer callback the
        /// token is always the default one, so in practice only IsStarted ends a scan early.
        /// </summary>
        private async Task ScanLedgerAsync(object state, CancellationToken cancellationToken = default)
        {
            _logger.LogDebug("LedgerSubscriberSql::ScanLedgerAsync -  component id := {0} instance id := {1}",
                ComponentId, InstanceId);
            if (!IsStarted() || cancellationToken.IsCancellationRequested)
                return;

            // Disarms the timer while this scan runs, so the poll interval counts only from the
            // end of the scan.
            _timer?.Change(Timeout.Infinite, Timeout.Infinite);
            // Incremented after the started check and decremented in finally, so StopAsync's wait
            // covers every scan that gets past the check.
            Interlocked.Increment(ref _numberOfConcurrentRequests);

            try
            {
                var bContinueReading = false;

                var messages = await _manager.GetLedgerMessageAsync(cancellationToken).ConfigureAwait(false);

                if (messages == null || !messages.Any())
                {
                    //there's no any new messages to subscribers, rescheduling the scan as per the poll time
                    _logger.LogDebug(
                        "LedgerSubscriberSql::ScanLedgerAsync -  component id := {0} instance id := {1}, no more messages to read, rescheduling scan for {2}",
                        ComponentId, InstanceId, _manager.SqlConfig.PollInterval);

                    // An empty batch or a failed scan re-arms the timer; a non-empty batch reads
                    // again at once by recursion.
                    _timer?.Change(_manager.SqlConfig.PollInterval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    // InOrder delivers sequentially and acks a single position. Any other delivery
                    // type handles the whole batch concurrently and acks the collected ids.
                    if (LedgerSubscriberDeliveryType == LedgerSubscriberDeliveryType.InOrder)
                    {
                        await HandleInOrderMessagesAsync(messages, cancellationToken).ConfigureAwait(false);
                    }
                    else
                    {
                        await HandleAnyOrderMessagesAsync(messages, cancellationToken).ConfigureAwait(false);
                    }

                    _logger.LogDebug(
                        "LedgerSubscriberSql::ScanLedgerAsync -  component id := {0} instance id := {1}, continue to read more messages",
                        ComponentId, InstanceId);

                    bContinueReading = true;
                }

                // Empties the finished batch before the nested read, so its messages are not held
                // in the list while the next batch is handled.
                messages?.Clear();

                // Each non-empty batch adds one nested call and one counter increment. The chain
                // unwinds only when a batch is empty or a read fails.
                if (bContinueReading)
                    await ScanLedgerAsync(state, cancellationToken);
            }
            catch (Exception ex)
            {
                // An exception at any nesting level is caught at that level, which re-arms the
                // timer and ends. The outer levels then finish normally without re-arming.
                _logger.LogError(ex,
                    "LedgerSubscriberSql::ScanLedgerAsync -  component id := {0} instance id := {1}, scan failed, rescheduling scan for {2}",
                    ComponentId, InstanceId, _manager.SqlConfig.PollInterval);
                _timer?.Change(_manager.SqlConfig.PollInterval, Timeout.InfiniteTimeSpan);
            }
            finally
            {
                Interlocked.Decrement(ref _numberOfConcurrentRequests);
            }
        }

        /// <summary>
        /// Example: with ids 5, 6 and 7, AckOnSuccess, and handler results true then false, 5 is
        /// recorded, the loop breaks at 6, and position 5 is acked; 7 is not delivered in this
        /// pass.
        /// </summary>
        private async Task HandleInOrderMessagesAsync(IEnumerable<LedgerMessage> messages,
            CancellationToken cancellationToken = default)
        {
            _logger.LogDebug(
                "LedgerSubscriberSql::HandleInOrderMessagesAsync -  component id := {0} instance id := {1}, ledger ids := {2}",
                ComponentId, InstanceId, string.Join(", ", messages.Select(x => x.Entity.LedgerId)));

            long lastProcessedLedgerId = EntityNotAcked;

            foreach (var m in messages)
            {
                _logger.LogDebug(
                    "LedgerSubscriberSql::HandleInOrderMessagesAsync -  Before OnMessageReceived component id := {0} instance id := {1}, message id := {2}, ledger id := {3}",
                    ComponentId, InstanceId, m.MessageId, m.Entity.LedgerId);

                var r = await OnMessageReceived(m);

                _logger.LogDebug(
                    "LedgerSubscriberSql::HandleInOrderMessagesAsync -  After OnMessageReceived component id := {0} instance id := {1}, message id := {2}, ledger id := {3}",
                    ComponentId, InstanceId, m.MessageId, m.Entity.LedgerId);

                // Under any other reliability a false result is ignored and the position still
                // advances.
                if (!r && LedgerSubscriberReliability == LedgerSubscriberReliability.AckOnSuccess)
                {
                    _logger.LogDebug(
                        "LedgerSubscriberSql::HandleInOrderMessagesAsync -  Message Process return false and reliability ack on success for component id := {0} instance id := {1}, message id := {2}, ledger id := {3}",
                        ComponentId, InstanceId, m.MessageId, m.Entity.LedgerId);
                    break;
                }

                lastProcessedLedgerId = m.Entity.LedgerId;
            }

            // Called even when the first message fails, in which case EntityNotAcked (-1) is
            // passed.
            await _manager.AckMessagesInOrderAsync(lastProcessedLedgerId, cancellationToken);
        }

        private async Task HandleAnyOrderMessagesAsync(IEnumerable<LedgerMessage> messages,
            CancellationToken cancellationToken = default)
        {
            _logger.LogDebug(
                "LedgerSubscriberSql::HandleAnyOrderMessagesAsync -  component id := {0} instance id := {1}, ledger ids := {2}",
                ComponentId, InstanceId, string.Join(", ", messages.Select(x => x.Entity.LedgerId)));

            // All messages are handled concurrently, and the results come back in batch order. If
            // any handler throws, WhenAll rethrows, no ack is sent for the batch, and the scan's
            // catch re-arms the timer.
            var output = await Task.WhenAll(
                    from m in messages
                    select ProcessMessageAsync(m)
                )
                .ConfigureAwait(false);

            // Example: ids 10, 11 and 12 under AckOnSuccess, where the handler for 11 returns
            // false, give the ack list 10, 12. A batch in which every message fails passes an
            // empty sequence.
            await _manager.AckAnyOrderMessagesAsync(
                output.Where(x => x != EntityNotAcked),
                cancellationToken
            );
        }

        private async Task<long> ProcessMessageAsync(LedgerMessage message)
        {
            _logger.LogDebug(
                "LedgerSubscriberSql::ProcessMessageAsync -  component id := {0} instance id := {1}, message id := {2} ledger id := {3}",
                ComponentId, InstanceId, message.MessageId, message.Entity.LedgerId);

            // The handler is always invoked first, because it is the left operand. Under
            // AckOnDelivery its result is ignored and the id is returned even on false.
            if (await OnMessageReceived(message) || LedgerSubscriberReliability == LedgerSubscriberReliability.AckOnDelivery)
            {
                return message.Entity.LedgerId;
            }

            _logger.LogDebug(
                "LedgerSubscriberSql::ProcessMessageAsync -  component id := {0} instance id := {1}, message id := {2} ledger id := {3} ack on success and message process return false",
                ComponentId, InstanceId, message.MessageId, message.Entity.LedgerId);
            return EntityNotAcked;
        }
    }
}
