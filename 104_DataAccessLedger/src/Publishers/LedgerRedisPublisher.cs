/*
 * Publishes ledger messages through an injected Redis manager, gated by a started-and-enabled
 * state. StartAsync must run first: it requires Enabled and a not-yet-started publisher, writes
 * the connection settings into the manager's configuration, initializes the manager, and marks the
 * publisher started only on success. Both PublishAsync overloads throw until then. With Wait
 * reliability they await the manager's result; otherwise they start the publish and report Success
 * without waiting. StopAsync clears the started flag, so publishing throws again until the next
 * successful start.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config;
using DataAccess.Ledger.Interfaces;
using Microsoft.Extensions.Logging;

namespace DataAccess.Ledger.Publishers
{
    public class LedgerRedisPublisher : LedgerDisposableComponent, ILedgerPublisher
    {
        /// <summary>
        /// Assigned only in the constructor; StartAsync replaces the manager's Config but never the
        /// manager itself.
        /// </summary>
        private ILedgerRedisManager _redisManager;
        private readonly ILogger _logger;
        /// <summary>
        /// True only after a successful InitializeAsync. IsStarted also requires Enabled, so
        /// clearing Enabled blocks publishing and stopping even without calling StopAsync.
        /// </summary>
        private bool _isStarted;

        public LedgerRedisPublisher(ILogger<LedgerRedisPublisher> logger, ILedgerRedisManager redisManager)
        {
            _logger = logger;
            _redisManager = redisManager;
            _isStarted = false;
            // A fresh GUID for each object, so two publishers sharing a ComponentId are told apart
            // in logs and in the manager configuration.
            InstanceId = Guid.NewGuid().ToString();
        }

        public LedgerComponentType LedgerComponentType { get; }
        public string ComponentId { get; set; }
        public string InstanceId { get; }
        public string ConnectionString { get; set; }
        public bool EstablishNewConnection { get; set; }
        /// <summary>
        /// Wait makes PublishAsync await the manager; any other value takes the fire-and-forget
        /// branch.
        /// </summary>
        public LedgerPublisherReliability LedgerPublisherReliability { get; set; }
        public bool Enabled { get; set; }
        public LedgerComponentClassType LedgerComponentClassType { get; set; }

        /// <summary>
        /// Throws LedgerInvalidOperation with ComponentDisabled unless the publisher is both
        /// started and enabled.
        /// </summary>
        public async Task<LedgerTaskStatus> PublishAsync(LedgerMessage message)
        {
            if (!IsStarted())
            {
                _logger.LogError(
                    "LedgerRedisPublisher::PublishAsync - exception on  attempting to publish message with a disabled subscriber component id := {0} instance id := {1}",
                    ComponentId, InstanceId);
                throw new LedgerInvalidOperation(
                    "LedgerRedisPublisher::PublishAsync - Attempting to spublish message with a subscriber component id := {0} instance id := {1}", 
                    LedgerInvalidOperationCode.ComponentDisabled,
                    ComponentId, InstanceId);
            }    

            _logger.LogDebug("LedgerRedisPublisher::PublishAsync -  component id := {0} instance id := {1}",
                ComponentId, InstanceId);

            if (LedgerPublisherReliability == LedgerPublisherReliability.Wait)
            {
                // The manager's status is returned unchanged, Success or otherwise; the status
                // decides only whether the result is logged at debug or error level.
                var status = await _redisManager.PublishAync(message);

                if (status == LedgerTaskStatus.Success)
                {
                    _logger.LogDebug(
                        "LedgerRedisPublisher::PublishAsync -  component id := {0} instance id := {1} message id := {2} ledger message id := {3}",
                        ComponentId, InstanceId, message.MessageId, message.Entity.LedgerId);
                }
                else
                {
                    _logger.LogError(
                        "LedgerRedisPublisher::PublishAsync -  component id := {0} instance id := {1} message id := {2} ledger message id := {3}",
                        ComponentId, InstanceId, message.MessageId, message.Entity.LedgerId);
                }

                return status;
            }
            else
            {
                _logger.LogDebug(
                    "LedgerRedisPublisher::PublishAsync -  component id := {0} instance id := {1} fire and forget with message id := {2} ledger message id := {3}",
                    ComponentId, InstanceId, message.MessageId, message.Entity.LedgerId);
                // The returned task is not awaited, so the caller gets Success before Redis has
                // answered, and a later failure of this publish does not change that result.
                _redisManager.PublishAync(message);
                return LedgerTaskStatus.Success;
            }
        }

        /// <summary>
        /// Checks the started state itself, then delegates each message to the single-message
        /// overload, which checks it again and applies the same reliability setting.
        /// </summary>
        public async Task<LedgerTaskStatus> PublishAsync(System.Collections.Generic.IEnumerable<LedgerMessage> messages)
        {
            if (!IsStarted())
            {
                _logger.LogError(
                    "LedgerRedisPublisher::PublishAsync - with collection, exception on  attempting to publish message with a disabled subscriber component id := {0} instance id := {1}",
                    ComponentId, InstanceId);
                throw new LedgerInvalidOperation(
                    "LedgerRedisPublisher::PublishAsync - Attempting to spublish message with a subscriber component id := {0} instance id := {1}",
                    LedgerInvalidOperationCode.ComponentDisabled,
                    ComponentId, InstanceId);
            }

            _logger.LogDebug("LedgerRedisPublisher::PublishAsync -  with collection, component id := {0} instance id := {1}",
               ComponentId, InstanceId);

            if (LedgerPublisherReliability == LedgerPublisherReliability.Wait)
            {
                // ToArray starts every single-message publish before any is awaited. Example:
                // three messages with statuses Success, Fail and Success give Fail overall.
                var publishTask = messages.Select(e => PublishAsync(e)).ToArray();
                // If a publish throws instead of returning a status, WhenAll rethrows the
                // exception here rather than returning Fail.
                var tasksResults = await Task.WhenAll(publishTask);

                // If one of the messages failed to send, we mark the whole operation as failed
                if (tasksResults.Any(e => e == LedgerTaskStatus.Fail))
                {
                    return LedgerTaskStatus.Fail;
                }

                // An empty collection reaches this line and yields Success.
                return LedgerTaskStatus.Success;
            }
            else
            {
                // fire and forget
                var publishTasksResults = messages.Select(e => PublishAsync(e)).ToArray();

                // In this mode each inner call returns Success without awaiting the manager, and
                // the collected tasks are never inspected, so Success is returned regardless of
                // outcome.
                return LedgerTaskStatus.Success;
            }
        }

        /// <summary>
        /// Throws when the publisher is disabled or already started, so a second start without
        /// StopAsync in between is rejected.
        /// </summary>
        public virtual async Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken = default)
        {
            if (!Enabled || _isStarted)
            {
                _logger.LogError(
                    "LedgerRedisPublisher::StartAsync - exception on  attempting to start disabled subscriber component id := {0} instance id := {1}",
                    ComponentId, InstanceId);
                throw new LedgerInvalidOperation(
                    "LedgerRedisPublisher::StartAsync - Attempting to start disabled subscriber component id := {0} instance id := {1}",
                    LedgerInvalidOperationCode.ComponentDisabled, 
                    ComponentId, InstanceId);
            }

            var status = LedgerTaskStatus.Success;

            _logger.LogInformation(
                "LedgerRedisPublisher::StartAsync - Starting publisher component id := {0} instance id := {1}",
                ComponentId, InstanceId);
            
            // The manager's Config is overwritten on each start and must be in place before
            // InitializeAsync, which runs with these ids and connection settings.
            _redisManager.Config = new LedgerManagerRedisConfiguration
            {
                ComponentId = ComponentId,
                InstanceId = InstanceId,
                ConnectionString = ConnectionString,
                EstablishNewConnection = EstablishNewConnection
            };
            
            // A failed initialization leaves the publisher unstarted and returns the status rather
            // than throwing, so the caller can call StartAsync again.
            status = await _redisManager.InitializeAsync();
            if (status == LedgerTaskStatus.Success)
            {
                _logger.LogInformation("LedgerRedisPublisher::StartAsync - Started publisher component id := {0} instance id := {1}", ComponentId,
                    InstanceId);
                _isStarted = true;
            }
            else
            {
                _logger.LogError("LedgerRedisPublisher::StartAsync - Failed to start publisher component id := {0} instance id := {1}", ComponentId,
                    InstanceId);
                _isStarted = false;
            }

            return status;
        }

        /// <summary>
        /// Throws if the publisher is not started or Enabled has been cleared; otherwise it
        /// completes synchronously and always reports Success.
        /// </summary>
        public Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken = default)
        {
            if (!IsStarted())
            {                
                _logger.LogError(
                    "LedgerRedisPublisher::StopAsync - exception on  attempting to stop disabled subscriber component id := {0} instance id := {1}",
                    ComponentId, InstanceId);
                throw new LedgerInvalidOperation(
                    "LedgerRedisPublisher::StopAsync - Attempting to stop disabled subscriber component id := {0} instance id := {1}",
                    LedgerInvalidOperationCode.ComponentDisabled, 
                    ComponentId, InstanceId);
            }
            
            _logger.LogInformation(
                "LedgerRedisPublisher::StopAsync - Stopping publisher component id := {0} instance id := {1}",
                ComponentId, InstanceId);

            // The flag is cleared before DisposeResources, so any publish attempted from this
            // point throws.
            _isStarted = false;

            DisposeResources();
            
            _logger.LogInformation(
                "LedgerRedisPublisher::StopAsync - Stopped publisher component id := {0} instance id := {1}",
                ComponentId, InstanceId);
            return Task.FromResult(LedgerTaskStatus.Success);
        }

        /// <summary>
        /// Releases nothing; the Redis manager is not closed here.
        /// </summary>
        protected override void DisposeResources()
        {
        }

        private bool IsStarted()
        {
            return _isStarted && Enabled;
        }
    }
}
