/*
 * Polls a SQL-backed ledger through ILedgerSqlManager, passes the messages it reads to the
 * subscriber's handlers and acks them. A second loop moves failed messages to a dead-letter queue.
 * StartAsync loads the configuration, initializes the manager, then starts one PeriodicTimer loop
 * per scan; both loops read the same stopping token source. Each tick drains the ledger until a
 * read returns nothing, while a side task renews the lease on the batch's lowest ledger id. The
 * delivery type picks in-order handling, which acks up to the highest unbroken processed id, or
 * any-order handling, which acks single ids. StopAsync cancels the loops and then waits until both
 * in-flight counters reach zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Extensions;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.Subscribers
{
    /// <summary>
    /// Subscriber whose work runs on two timer-driven loops, so StartAsync returns while scanning
    /// continues in the background until StopAsync.
    /// </summary>
    public sealed class LedgerSubscriberSql : LedgerSubscriberBase
    {
        /// <summary>
        /// Set in StartAsync from Context, or defaulted when that yields nothing; supplies
        /// PollInterval, DlqOptions.PollIntervalDlq and LeaseTime.
        /// </summary>
        private LedgerSubscriberSqlConfiguration Config { get; set; }
        /// <summary>
        /// Drives ScanLedgerTaskAsync; replaced together with its loop on a restart.
        /// </summary>
        private PeriodicTimer _timer;
        /// <summary>
        /// Drives ScanLedgerDqlTaskAsync; replaced together with its loop on a restart.
        /// </summary>
        private PeriodicTimer _timerDlq;

        private Task _scanLedgerTask;
        private Task _scanLedgerDlqTask;
        /// <summary>
        /// Shared by both loops; StopAsync cancels it, and StartAsync reads its cancelled state to
        /// tell a restart from a repeated start.
        /// </summary>
        private CancellationTokenSource _stoppingCts = new CancellationTokenSource();
        private readonly ILogger _logger;
        private readonly ILedgerSqlManager _manager;
        /// <summary>
        /// Sentinel ledger id meaning nothing to ack; returned by the handlers and compared before
        /// any ack call.
        /// </summary>
        private const long EntityNotAcked = -1;
        /// <summary>
        /// Step between the in-flight checks in StopAsync, so the wait grows by 200 ms per pass.
        /// </summary>
        private const int SubscriberStopWaitTimeBetweenRetriesInMs = 200;
        /// <summary>
        /// Count of ScanLedgerAsync runs between their increment and decrement, read with
        /// Interlocked by StopAsync to know when work has drained.
        /// </summary>
        private long _numberOfConcurrentRequests;
        private long _numberOfDlqConcurrentRequests;
        /// <summary>
        /// Uses NullLogger so every logging call below is a no-op when no logger is supplied.
        /// </summary>
        public LedgerSubscriberSql(ILedgerSqlManager manager) : this(manager, NullLogger<LedgerSubscriberSql>.Instance)
        {
        }

        public LedgerSubscriberSql(
            ILedgerSqlManager manager,
            ILogger<LedgerSubscriberSql> logger) : base(
            logger)
        {
            _manager = manager;
            _logger = logger;
            _numberOfConcurrentRequests = 0;
            _numberOfDlqConcurrentRequests = 0;
        }

        /// <summary>
        /// Returns early with the manager's status when InitializeAsync fails, in which case the
        /// started flag stays unset and no loop is created.
        /// </summary>
        public override async Task<LedgerTaskStatus> StartAsync(
            CancellationToken cancellationToken = default)
        {
            //subscriber started
            await base.StartAsync(cancellationToken);

            _logger.LogInformation(
                "StartAsync - Starting subscriber component id := {0} instance id := {1} topics := {2}", ComponentId,
                InstanceId, GetTopicsLog());

            // Deserializes the subscriber-specific settings from Context; a null result falls
            // through to the default configuration below.
            if (Context != null)
            {
                var serializer = new LedgerSerializer<LedgerSubscriberSqlConfiguration>(_logger);
                Config = serializer.Deserialize(Context, null);
            }

            if (Config == null)
            {
                Config = new LedgerSubscriberSqlConfiguration();
            }

            // LoadConfig has to come before InitializeAsync, which runs with the component id,
            // connection string, delivery type, config and topics given here.
            _manager.LoadConfig(
                ComponentId,
                ConnectionString,
                LedgerSubscriberDeliveryType,
                Config,
                Topics);

            var ledgerTaskStatus = await _manager.InitializeAsync(cancellationToken);
            if (ledgerTaskStatus != LedgerTaskStatus.Success)
            {
                return ledgerTaskStatus;
            }

            _started = true;

            // The timers and scan loops are created on the first start, and again with a new token
            // on a start after a stop, whose cancelled token ended the old loops.
            var restart = _stoppingCts.IsCancellationRequested;
            if (restart)
            {
                // A cancelled source cannot be reset, so a new one is made, and it has to be
                // assigned before the loops start, because each loop reads _stoppingCts.Token
                // before its first await.
                _stoppingCts = new CancellationTokenSource();
            }

            // A second StartAsync without a stop in between finds the timer set and the token not
            // cancelled, so it starts no extra loop.
            if (_timer == null || restart)
            {
                // The old timer's loop has already ended through the cancelled token, so disposing
                // the timer only frees it.
                _timer?.Dispose();
                _timer = new PeriodicTimer(Config.PollInterval);
                _scanLedgerTask = ScanLedgerTaskAsync();
            }

            if (_timerDlq == null || restart)
            {
                _timerDlq?.Dispose();
                _timerDlq = new PeriodicTimer(Config.DlqOptions.PollIntervalDlq);
                _scanLedgerDlqTask = ScanLedgerDqlTaskAsync();
            }

            _logger.LogInformation(
                "StartAsync - Started subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);

            return ledgerTaskStatus;

        }

        /// <summary>
        /// Cancels the loops, waits for them, stops the base, clears the started flag, and then
        /// waits for in-flight scans to drain.
        /// </summary>
        public override async Task<LedgerTaskStatus> StopAsync(
            CancellationToken cancellationToken = default)
        {
            try
            {
                // subscriber stopping
                _stoppingCts?.Cancel();
            }
            finally
            {
                // wait for the scan tasks to finish
                if (_scanLedgerTask != null)
                {
                    // The infinite delay tied to the caller's token lets a cancelled caller stop
                    // waiting; WhenAny does not rethrow the loop's cancellation or fault, so this
                    // wait never throws.
                    await Task.WhenAny(_scanLedgerTask, Task.Delay(Timeout.Infinite, cancellationToken));
                }

                if (_scanLedgerDlqTask != null)
                {
                    await Task.WhenAny(_scanLedgerDlqTask, Task.Delay(Timeout.Infinite, cancellationToken));
                }
            }

            await base.StopAsync(cancellationToken);

            _logger.LogInformation(
                "StopAsync - Stopping subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);

            var waitForStopTimeMs = 0;
            // Cleared before the drain wait, so no scan that is still looping starts another
            // round.
            _started = false;
            // No upper bound other than the caller's token, whose cancellation makes Task.Delay
            // throw out of StopAsync; for example, two passes log waits of 0 and 200 ms.
            while (Interlocked.Read(ref _numberOfConcurrentRequests) != 0 || Interlocked.Read(ref _numberOfDlqConcurrentRequests) != 0)
            {
                _logger.LogInformation(
                    "StopAsync - waiting to finish subscriber id {0} , waiting {1}, outstanding requests count {2}, outstanding DLQ request count {3}",
                    InstanceId,
                    waitForStopTimeMs, Interlocked.Read(ref _numberOfConcurrentRequests),
                    Interlocked.Read(ref _numberOfDlqConcurrentRequests));

                waitForStopTimeMs += SubscriberStopWaitTimeBetweenRetriesInMs;
                await Task.Delay(SubscriberStopWaitTimeBetweenRetriesInMs, cancellationToken);
            }

            _logger.LogInformation(
                "StopAsync - Stopped subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);

            return LedgerTaskStatus.Success;

        }
        /// <summary>
        /// Disposes both timers and the stopping source; the loops hold their own timer and token,
        /// taken at start.
        /// </summary>
        protected override void DisposeResources()
        {
            _timer?.Dispose();
            _timerDlq?.Dispose();
            _stoppingCts?.Dispose();
        }
        private async Task ScanLedgerDqlTaskAsync()
        {
            // The loop keeps its own timer and token, so an old loop still ending does not take
            // over those of a later start.
            var timer = _timerDlq;
            var stoppingToken = _stoppingCts.Token;
            // WaitForNextTickAsync throws OperationCanceledException once the token is cancelled,
            // which ends the loop task; a tick that falls during a long scan completes the next
            // wait at once, without queuing more.
            while (!stoppingToken.IsCancellationRequested && await timer.WaitForNextTickAsync(stoppingToken))
            {
                // Checked again after the tick, as cancellation may arrive while the tick
                // completes.
                if (stoppingToken.IsCancellationRequested)
                {
                    return;
                }
                // Exceptions are caught inside, so one failing scan does not end the loop.
                await ScanForFailedMessagesInLedgerAsync(stoppingToken);
            }
        }
        private async Task ScanLedgerTaskAsync()
        {
            // Keeps its own timer and token, as the DLQ loop does.
            var timer = _timer;
            var stoppingToken = _stoppingCts.Token;
            while (!stoppingToken.IsCancellationRequested && await timer.WaitForNextTickAsync(stoppingToken))
            {
                if (stoppingToken.IsCancellationRequested)
                {
                    return;
                }
                await ScanLedgerAsync(stoppingToken);
            }
        }
        /// <summary>
        /// One DLQ pass: it keeps calling MoveFailedMessagesToDLQAsync until it reports zero moved,
        /// the DLQ stops, or cancellation occurs; errors are logged and the loop retries on the
        /// next tick.
        /// </summary>
        private async Task ScanForFailedMessagesInLedgerAsync(
            CancellationToken cancellationToken = default)
        {
            _logger.LogDebug(
                "ScanForFailedMessagesInLedgerAsync -  component id := {0} instance id := {1}", ComponentId,
                InstanceId);

            if (!IsDeadLetterStarted() || cancellationToken.IsCancellationRequested)
            {
                return;
            }

            try
            {
                // Incremented before the first await, so StopAsync sees the scan as soon as it has
                // passed the started check.
                Interlocked.Increment(ref _numberOfDlqConcurrentRequests);
                // move failed messages from ledger, continue while more messages are moved
                var continueReading = false;
                do
                {
                    continueReading = false;
                    //move failed messages
                    var readMessages = await _manager.MoveFailedMessagesToDLQAsync(cancellationToken)
                        .ConfigureAwait(false);

                    // The count of moved messages decides whether to loop again; for example, 3
                    // moves, then 0, gives two calls.
                    if (readMessages == 0)
                    {
                        _logger.LogDebug(
                            "ScanForFailedMessagesInLedgerAsync - component id := {0} instance id := {1}, no more messages to move, rescheduling scan for {2}",
                            ComponentId, InstanceId, Config.PollInterval);
                    }
                    else
                    {
                        _logger.LogDebug(
                            "ScanForFailedMessagesInLedgerAsync - component id := {0} instance id := {1}, continue to read more messages",
                            ComponentId, InstanceId);

                        continueReading = true;
                    }

                } while (continueReading && IsDeadLetterStarted() &&
                         !cancellationToken.IsCancellationRequested);
            }
            catch (Exception e)
            {
                _logger.LogError(e,
                    "ScanForFailedMessagesInLedgerAsync unhandled exception - component id := {0} instance id := {1}",
                    ComponentId, InstanceId);
            }
            finally
            {
                // Balanced in finally, so an exception does not leave StopAsync waiting forever.
                Interlocked.Decrement(ref _numberOfDlqConcurrentRequests);
            }
        }
        /// <summary>
        /// One ledger pass: it reads a batch, handles it while the lease is renewed, and repeats
        /// until a read returns nothing, the subscriber stops, or the token is cancelled.
        /// </summary>
        private async Task ScanLedgerAsync(
            CancellationToken cancellationToken = default)
        {
            _logger.LogDebug(
                "ScanLedgerAsync -  component id := {0} instance id := {1}", ComponentId,
                InstanceId);

            if (!IsStarted() || cancellationToken.IsCancellationRequested)
            {
                return;
            }

            try
            {
                // Counted before the first await so StopAsync waits for this pass.
                Interlocked.Increment(ref _numberOfConcurrentRequests);
                // read messages from ledger, continue while more messages are read
                var continueReading = false;

                do
                {
                    continueReading = false;

                    // read messages
                    var readMessages = await _manager.GetLedgerMessageAsync(cancellationToken).ConfigureAwait(false);

                    // A null or empty read ends the pass until the next timer tick.
                    if (readMessages == null || !readMessages.Any())
                    {
                        _logger.LogDebug(
                            "ScanLedgerAsync - component id := {0} instance id := {1}, no more messages to read, rescheduling scan for {2}",
                            ComponentId, InstanceId, Config.PollInterval);

                    }
                    else
                    {
                        // The inner source lets this method end the lease loop on its own; linking
                        // it with the scan token also ends both the lease loop and the handlers on
                        // shutdown.
                        using var leaseExtensionCts = new CancellationTokenSource();
                        using var leaseCts = CancellationTokenSource.CreateLinkedTokenSource(leaseExtensionCts.Token, cancellationToken);
                        // Started before the handlers so the lease is renewed while they run.
                        var leaseExtensionTask = TryExtendLeaseAsync(readMessages, leaseCts.Token);

                        // Both handler kinds receive the linked token, so the Cancel below reaches
                        // them as well; an unknown delivery type throws and is logged by the
                        // general catch.
                        var handleMessagesTask = LedgerSubscriberDeliveryType switch
                        {
                            LedgerSubscriberDeliveryType.InOrder => HandleInOrderMessagesAsync(readMessages, false,
                                leaseCts.Token),
                            LedgerSubscriberDeliveryType.BatchInOrder => HandleInOrderMessagesAsync(readMessages, true,
                                leaseCts.Token),
                            LedgerSubscriberDeliveryType.AnyOrder => HandleAnyOrderMessagesAsync(readMessages, false,
                                leaseCts.Token),
                            LedgerSubscriberDeliveryType.BatchAnyOrder => HandleAnyOrderMessagesAsync(readMessages, true,
                                leaseCts.Token),
                            _ => throw new NotImplementedException(
                                $"LedgerSubscriberDeliveryType :{LedgerSubscriberDeliveryType}")
                        };

                        // Returns when either task ends: if the handlers finish first, the Cancel
                        // stops lease renewal; if renewal stops first, the Cancel tells the
                        // handlers to stop.
                        await Task.WhenAny(handleMessagesTask, leaseExtensionTask);
                        leaseExtensionCts.Cancel();
                        // Awaited after the Cancel so that handler exceptions, including
                        // cancellation caused by a lost lease, surface here.
                        await handleMessagesTask;
                        
                        _logger.LogDebug(
                            "ScanLedgerAsync: continue to read more messages - component id := {0} instance id := {1}",
                            ComponentId, InstanceId);

                        // A handled batch always triggers another read, so the ledger drains
                        // within one tick.
                        continueReading = true;
                    }


                } while (continueReading && IsStarted() && !cancellationToken.IsCancellationRequested);
            }
            catch (Exception e) when (cancellationToken.IsCancellationRequested)
            {
                // The filter tests only the scan token, so exceptions during shutdown are logged
                // at debug; those from a lost lease, where the scan token is not cancelled, go to
                // the error log below.
                _logger.LogDebug(e,
                    "ScanLedgerAsync: shutdown requested in messages handler - component id := {0} instance id := {1}",
                    ComponentId, InstanceId);
            }
            catch (Exception e)
            {
                _logger.LogError(e,
                    "ScanLedgerAsync: unhandled exception - component id := {0} instance id := {1}",
                    ComponentId, InstanceId);
            }
            finally
            {
                Interlocked.Decrement(ref _numberOfConcurrentRequests);
            }
        }
        /// <summary>
        /// Handles the batch in order, then acks every ledger id up to the returned maximum in one
        /// call.
        /// </summary>
        private async Task HandleInOrderMessagesAsync(IEnumerable<LedgerMessage> messages, bool asBatch = false, CancellationToken ct = default)
        {
            if (messages == null || !messages.Any())
            {
                return;
            }

            var messageLedgerIds = string.Join(", ", messages.Select(x => x.Entity.LedgerId));
            _logger.LogDebug(
                $"HandleInOrderMessagesAsync -  component id := {ComponentId} instance id := {InstanceId}, ledger ids := {messageLedgerIds}");

            // handle get max ack
            var maxAckedLedgerId = await HandleInOrderMessagesInternalAsync(messages, asBatch, ct);
            // ack last entity
            if (maxAckedLedgerId != EntityNotAcked)
            {
                // Uses CancellationToken.None so the ack still runs for work already done when
                // shutdown has begun.
                await _manager.AckMessagesInOrderAsync(maxAckedLedgerId, CancellationToken.None);
            }
        }

        /// <summary>
        /// Returns the highest ledger id that can be acked, or EntityNotAcked; it calls itself for
        /// deferred messages released by a completed message.
        /// </summary>
        private async Task<long> HandleInOrderMessagesInternalAsync(IEnumerable<LedgerMessage> messages, bool asBatch = false, CancellationToken ct = default)
        {
            long lastProcessedLedgerId = EntityNotAcked;
            // Read once per call; messages on these partitions go to the DLQ without reaching a
            // handler.
            var dlqPartitions = await _manager.GetDeadLetterQueuePartitionsAsync(ct);
            LedgerMessage dlqMessage;

            if (asBatch)
            {
                var processedIds = new List<long>();
                //1. for message's in DLQ just add to DLQ and no handling 
                var dlqMessages = messages.Where(x => dlqPartitions.Contains(x.PartitionId));
                foreach (var item in dlqMessages)
                {
                    dlqMessage = item;

                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    if (await _manager.AddToDeadLetterQueueAsync(dlqMessage.Entity.LedgerId, dlqMessage.PartitionId, ct))
                    {
                        processedIds.Add(dlqMessage.Entity.LedgerId);
                    }
                }

                //2. handle the rest ..
                var pendingMessages = messages.Except(dlqMessages, LedgerMessageComparer.Instance);
                // The batch handler sets each message's state, and the loops below read it.
                await OnBatchMessagesReceived(pendingMessages, ct);
                //3. Handle deferred messages
                foreach (var item in pendingMessages.Where(x => x.IsDeferred))
                {
                    dlqMessage = item;
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    // A deferred message without a DeferralId throws, which ends the pass without
                    // any ack.
                    if (string.IsNullOrEmpty(dlqMessage.DeferralId))
                    {
                        throw new LedgerInvalidOperation(
                            $"HandleInOrderMessagesAsync - component id := {ComponentId} instance id := {InstanceId}: DeferralId cannot be empty",
                            LedgerInvalidOperationCode.DeferralIdCannotBeEmpty);
                    }

                    if (await _manager.AddToDeferredQueueAsync(dlqMessage.Entity.LedgerId, dlqMessage.DeferralId, ct))
                    {
                        processedIds.Add(dlqMessage.Entity.LedgerId);
                    }
                }
                // handle completed message's ie. after processing with InOrder Semantic .
                foreach (var item in pendingMessages.Where(x => x.IsCompleted))
                {
                    dlqMessage = item;
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }
                    // first handle all deferred messages
                    if (!string.IsNullOrEmpty(dlqMessage.DeferralId))
                    {
                        // Messages deferred under this DeferralId are handled in order before this
                        // message counts as processed; the id returned by the recursion is not
                        // used.
                        var handledMessages =
                            await _manager.GetLedgerDeferredMessageAsync(dlqMessage.DeferralId, ct);
                        
                        if (ct.IsCancellationRequested)
                        {
                            break;
                        }
                        
                        if (handledMessages != null && handledMessages.Any())
                        {
                            await HandleInOrderMessagesInternalAsync(handledMessages, asBatch, ct);
                            var succAckOfDefferred =
                                await _manager.AckDeferredMessagesInOrderAsync(dlqMessage.DeferralId, ct);
                            if (!succAckOfDefferred)
                            {
                                // A failed deferred ack stops the loop before this message is
                                // added, so it and later completed messages are not acked.
                                break;
                            }
                        }
                    }

                    processedIds.Add(dlqMessage.Entity.LedgerId);
                }

                // Failed messages need a PartitionId, which names the DLQ partition they are moved
                // to.
                foreach (var item in pendingMessages.Where(x => x.IsFailed))
                {
                    dlqMessage = item;

                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    if (string.IsNullOrEmpty(dlqMessage.PartitionId))
                    {
                        throw new LedgerInvalidOperation(
                            $"HandleInOrderMessagesAsync - component id := {ComponentId} instance id := {InstanceId}: PartitionId cannot be empty",
                            LedgerInvalidOperationCode.PartitionIdCannotBeEmpty);
                    }
                    if (await _manager.AddToDeadLetterQueueAsync(dlqMessage.Entity.LedgerId, dlqMessage.PartitionId, ct))
                    {
                        processedIds.Add(dlqMessage.Entity.LedgerId);
                    }
                }

                // return last successfully processed entity Id 
                if (processedIds.IsNullOrEmpty() && LedgerSubscriberReliability == LedgerSubscriberReliability.AckOnSuccess)
                {
                    // Under either reliability an empty list yields EntityNotAcked, since
                    // ComputeLastProcessedIdInOrder returns that too when nothing was processed.
                    return lastProcessedLedgerId;
                }
                var idsToBeProcessed = messages.Select(x => x.Entity.LedgerId).ToList();
                // Acks only an unbroken run from the lowest id; for example, ids 5, 6, 7, 8 with
                // 5, 6, 8 processed return 6, so 8 waits for 7.
                lastProcessedLedgerId = ComputeLastProcessedIdInOrder(idsToBeProcessed, processedIds);

            }
            else
            {
                // Handles one message at a time; each break leaves lastProcessedLedgerId at the
                // last message handled before it, so later messages stay unacked.
                foreach (var item in messages)
                {
                    dlqMessage = item;
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    // first check if it is in DLQ if yes then add to DLQ
                    if (dlqPartitions.Contains(dlqMessage.PartitionId))
                    {
                        var succAddDlqMsg =
                            await _manager.AddToDeadLetterQueueAsync(dlqMessage.Entity.LedgerId, dlqMessage.PartitionId, ct);

                        if (!succAddDlqMsg)
                        {
                            // A failed DLQ add stops here, and only the ids before it are acked.
                            break;
                        }

                        lastProcessedLedgerId = dlqMessage.Entity.LedgerId;
                    }
                    else
                    {
                        //trigger handle message ..
                        await OnMessageReceived(dlqMessage, ct);
                        
                        // check message state
                        if (dlqMessage.IsCompleted)
                        {
                            // first handle all deferred messages
                            if (!string.IsNullOrEmpty(dlqMessage.DeferralId))
                            {
                                // Deferred messages under this message's DeferralId are handled in
                                // order before the message itself counts as processed.
                                var handledMessages =
                                    await _manager.GetLedgerDeferredMessageAsync(dlqMessage.DeferralId, ct);
                                
                                if (ct.IsCancellationRequested)
                                {
                                    break;
                                }
                                
                                if (handledMessages != null && handledMessages.Any())
                                {
                                    await HandleInOrderMessagesInternalAsync(handledMessages, asBatch, ct);
                                    var succAckOfDefferred =
                                        await _manager.AckDeferredMessagesInOrderAsync(dlqMessage.DeferralId, ct);
                                    
                                    if (!succAckOfDefferred)
                                    {
                                        // A failed deferred ack leaves this message unacked and
                                        // stops the batch.
                                        break;
                                    }
                                }
                            }

                            // if completed increment and continue
                            lastProcessedLedgerId = dlqMessage.Entity.LedgerId;
                        }
                        else if (dlqMessage.IsDeferred)
                        {
                            // Deferral needs an id to group messages under; without one the pass
                            // ends in an exception and nothing is acked.
                            if (string.IsNullOrEmpty(dlqMessage.DeferralId))
                            {
                                throw new LedgerInvalidOperation(
                                    $"HandleInOrderMessagesAsync - component id := {ComponentId} instance id := {InstanceId}: DeferralId cannot be empty",
                                    LedgerInvalidOperationCode.DeferralIdCannotBeEmpty);
                            }

                            // A false result stops the batch so the message is read again later.
                            var succAddToDeferr = await _manager.AddToDeferredQueueAsync(dlqMessage.Entity.LedgerId, dlqMessage.DeferralId, ct);
                            if (!succAddToDeferr)
                            {
                                break;
                            }

                            lastProcessedLedgerId = dlqMessage.Entity.LedgerId;
                        }
                        else if (dlqMessage.IsFailed)
                        {
                            // A failed message needs its PartitionId to be placed in the DLQ.
                            if (string.IsNullOrEmpty(dlqMessage.PartitionId))
                            {
                                throw new LedgerInvalidOperation(
                                    $"HandleInOrderMessagesAsync - component id := {ComponentId} instance id := {InstanceId}: PartitionId cannot be empty",
                                    LedgerInvalidOperationCode.PartitionIdCannotBeEmpty);
                            }

                            var succAddToDlq = await _manager.AddToDeadLetterQueueAsync(dlqMessage.Entity.LedgerId,
                                dlqMessage.PartitionId, ct);

                            if (!succAddToDlq)
                            {
                                break;
                            }

                            lastProcessedLedgerId = dlqMessage.Entity.LedgerId;
                        }
                        else if (LedgerSubscriberReliability == LedgerSubscriberReliability.AckOnSuccess)
                        {
                            // Under AckOnSuccess a message the handler left in no state stops the
                            // batch; under other reliability it is skipped. For example, with
                            // AckOnDelivery, id 10 with no state followed by a completed id 11
                            // returns 11.
                            break;
                        }                            
                    }
                }
            }

            return lastProcessedLedgerId;
        }

        /// <summary>
        /// Handles the messages with no ordering and acks each ledger id chosen by reliability in
        /// one call.
        /// </summary>
        private async Task HandleAnyOrderMessagesAsync(IEnumerable<LedgerMessage> messages, bool asBatch = false, CancellationToken ct = default)
        {
            if (messages == null || !messages.Any())
            {
                return;
            }

            var messageLedgerIds = string.Join(", ", messages.Select(x => x.Entity.LedgerId));
            _logger.LogDebug(
                $"HandleAnyOrderMessagesAsync -  component id := {ComponentId} instance id := {InstanceId}, ledger ids := {messageLedgerIds}");

            var ackListIds = new List<long>();

            if (asBatch)
            {
                // wait until all messages are handled .. when channel is consumed by batch
                if (OnBatchMessagesReceived == null)
                {
                    // With no batch handler set, the error is logged and an exception is thrown,
                    // which ScanLedgerAsync catches and logs.
                    _logger.LogError(
                        $"HandleInOrderMessagesAsync -  component id := {ComponentId} instance id := {InstanceId} exception {nameof(OnBatchMessagesReceived)} NULL");
                    throw new LedgerInvalidOperation(
                        $"HandleInOrderMessagesAsync - as batch exception {nameof(OnBatchMessagesReceived)} NULL component id := {ComponentId} instance id := {InstanceId}",
                        LedgerInvalidOperationCode.SubscriberNoTopics);
                }

                await OnBatchMessagesReceived(messages, ct);

                // AckOnDelivery acks every message, AckOnSuccess acks only those marked IsAcked,
                // and any other reliability value acks none.
                if (LedgerSubscriberReliability == LedgerSubscriberReliability.AckOnDelivery)
                {
                    ackListIds.AddRange(messages.Select(x => x.Entity.LedgerId));
                }
                else if (LedgerSubscriberReliability == LedgerSubscriberReliability.AckOnSuccess)
                {
                    // check if message has been handled and aceked
                    ackListIds.AddRange(messages.Where(x => x.IsAcked).Select(x => x.Entity.LedgerId));
                }
            }
            else
            {
                // create tasks for messages and throw exception if any tasks fails ..
                var asyncHandledMessageTask = messages.Select(x => ProcessMessageAsync(x, ct));

                // WhenAll enumerates the lazy Select, so every handler starts before any is
                // awaited; if one throws, the exception surfaces here and nothing from this read
                // is acked.
                var msgTasks = await Task.WhenAll(asyncHandledMessageTask);
                ackListIds.AddRange(msgTasks.Where(x => x != EntityNotAcked));
            }


            if (!ackListIds.IsNullOrEmpty())
            {
                // Uses CancellationToken.None so the ack runs even when shutdown has begun.
                await _manager.AckAnyOrderMessagesAsync(ackListIds, CancellationToken.None);
            }

        }

        /// <summary>
        /// Returns the message's ledger id when it should be acked, or EntityNotAcked under
        /// AckOnSuccess when the handler did not mark it acked.
        /// </summary>
        private async Task<long> ProcessMessageAsync(LedgerMessage message, CancellationToken ct)
        {
            _logger.LogDebug(
                "ProcessMessageAsync -  component id := {0} instance id := {1}, message id := {2} ledger id := {3}",
                ComponentId, InstanceId, message.MessageId, message.Entity.LedgerId);

            await OnMessageReceived(message, ct);

            if (message.IsAcked || LedgerSubscriberReliability == LedgerSubscriberReliability.AckOnDelivery)
            {
                return message.Entity.LedgerId;
            }

            _logger.LogDebug(
                "ProcessMessageAsync -  component id := {0} instance id := {1}, message id := {2} ledger id := {3} ack on success and message process return false",
                ComponentId, InstanceId, message.MessageId, message.Entity.LedgerId);

            return EntityNotAcked;
        }

        /// <summary>
        /// Renews the lease every LeaseTime on the lowest ledger id of the batch; it returns on
        /// cancellation or on a failed renewal, which makes ScanLedgerAsync cancel the handlers.
        /// </summary>
        private async Task TryExtendLeaseAsync(IEnumerable<LedgerMessage> messages, CancellationToken ct)
        {
            var ledgerId = messages
                .Select(x => x.Entity.LedgerId)
                .OrderBy(x => x)
                .FirstOrDefault();
            
            while (true)
            {
                try
                {
                    // Cancellation during the delay throws and ends the loop without an error.
                    await Task.Delay(Config.LeaseTime, ct);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                // A false result from the manager ends renewal; an exception from it propagates
                // into the task that ScanLedgerAsync races against the handlers.
                if (ct.IsCancellationRequested || !await _manager.TryExtendLeaseAsync(ledgerId, ct))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the highest id of the unbroken run of processed ids from the lowest id to be
        /// processed; for example, to-process {3, 1, 2} with processed {1, 3} returns 1.
        /// </summary>
        internal static long ComputeLastProcessedIdInOrder(List<long> idsToBeProcessed, IEnumerable<long> processedIds)
        {
            var highestProcessedId = EntityNotAcked;

            // Either list empty or null means nothing can be acked.
            if (idsToBeProcessed.IsNullOrEmpty() || processedIds.IsNullOrEmpty())
            {
                return highestProcessedId;
            }
               
            // Sorts the caller's list in place, so the run is measured from the lowest id.
            idsToBeProcessed.Sort();
                    
            var processed = new HashSet<long>();
            
            foreach (var id in processedIds)
            {
                // A set makes each lookup below constant time and collapses duplicate ids.
                processed.Add(id);
            }
            
            foreach (var id in idsToBeProcessed)
            {
                // find the first missing message to continue /
                if (!processed.Contains(id))
                {
                    // The first id not processed ends the run; ids after it stay unacked even if
                    // processed.
                    break;
                }
                highestProcessedId = id;
            }

            return highestProcessedId;
        }
    }
}
