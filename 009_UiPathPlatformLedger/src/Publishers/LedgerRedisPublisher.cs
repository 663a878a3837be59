/*
 * Publishes ledger messages to Redis through an injected ILedgerRedisManager, gated by a started
 * flag and the Enabled property. StartAsync must succeed first: it gives the manager a
 * configuration built from this component's properties and initializes it. Each publish then
 * either awaits the manager and returns its status, or, when reliability is not Wait, starts the
 * publish in the background and reports Success at once. StopAsync only clears the started flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.Publishers
{
    public class LedgerRedisPublisher : LedgerDisposableComponent, ILedgerPublisher
    {
        private ILedgerRedisManager _redisManager;
        private readonly ILogger _logger;
        /// <summary>
        /// Set only by a successful StartAsync and cleared by StopAsync; IsStarted also requires
        /// Enabled.
        /// </summary>
        private bool _isStarted;

        public LedgerRedisPublisher(ILogger<LedgerRedisPublisher> logger, ILedgerRedisManager redisManager)
        {
            _logger = logger;
            _redisManager = redisManager;
            _isStarted = false;
            // A fresh GUID per instance; the manager configuration carries it as InstanceId, so it
            // appears in the manager's log lines.
            InstanceId = Guid.NewGuid().ToString();
        }

        public LedgerComponentType LedgerComponentType { get; }
        public string ComponentId { get; set; }
        public string InstanceId { get; }
        public string ConnectionString { get; set; }
        public bool EstablishNewConnection { get; set; }
        public LedgerPublisherReliability LedgerPublisherReliability { get; set; }
        public bool Enabled { get; set; }
        public LedgerComponentClassType LedgerComponentClassType { get; set; }

        public async Task<LedgerTaskStatus> PublishAsync(LedgerMessage message)
        {
            // Throws rather than returning Fail when not started, or when Enabled was turned off
            // after start.
            if (!IsStarted())
            {
                _logger.LogError("LedgerRedisPublisher::PublishAsync - exception on  attempting to publish message with a disabled subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerRedisPublisher::PublishAsync - Attempting to spublish message with a subscriber component id := {0} instance id := {1}", LedgerInvalidOperationCode.ComponentDisabled, ComponentId, InstanceId);
            }

            _logger.LogDebug("LedgerRedisPublisher::PublishAsync -  component id := {0} instance id := {1}", ComponentId, InstanceId);

           
            // Wait mode returns the manager's real status, so a Redis failure becomes Fail here.
            if (LedgerPublisherReliability == LedgerPublisherReliability.Wait)
            {
                LedgerTaskStatus result = await _redisManager.PublishAync(message);

                if (result == LedgerTaskStatus.Success)
                {
                    _logger.LogDebug("LedgerRedisPublisher::PublishAsync -  component id := {0} instance id := {1} message id := {2} ledger message id := {3}", ComponentId, InstanceId, message.MessageId, message.Entity.LedgerId);
                }
                else
                {
                    _logger.LogError("LedgerRedisPublisher::PublishAsync -  component id := {0} instance id := {1} message id := {2} ledger message id := {3}", ComponentId, InstanceId, message.MessageId, message.Entity.LedgerId);
                }
            
                return result;
            }
            
            _logger.LogDebug("LedgerRedisPublisher::PublishAsync -  component id := {0} instance id := {1} fire and forget with message id := {2} ledger message id := {3}", ComponentId, InstanceId, message.MessageId, message.Entity.LedgerId);

            // Any other reliability value starts the publish on the thread pool and returns
            // Success without observing the outcome, so failures reach only the manager's log.
            Task.Run(() => { return _redisManager.PublishAync(message); });
            
            return LedgerTaskStatus.Success;
        }

        public async Task<LedgerTaskStatus> PublishAsync(IEnumerable<LedgerMessage> messages)
        {
            
            if (!IsStarted())
            {
                _logger.LogError("LedgerRedisPublisher::PublishAsync - with collection, exception on  attempting to publish message with a disabled subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerRedisPublisher::PublishAsync - Attempting to spublish message with a subscriber component id := {0} instance id := {1}", LedgerInvalidOperationCode.ComponentDisabled, ComponentId, InstanceId);
            }

            _logger.LogDebug("LedgerRedisPublisher::PublishAsync -  with collection, component id := {0} instance id := {1}", ComponentId, InstanceId);

            if (LedgerPublisherReliability == LedgerPublisherReliability.Wait)
            {
                // Runs the single-message overload for every message concurrently; one Fail makes
                // the whole result Fail, and an empty collection gives Success.
                if ((await Task.WhenAll(messages.Select(e => PublishAsync(e)))).Any(e => e == LedgerTaskStatus.Fail))
                {
                    return LedgerTaskStatus.Fail;
                }
                else
                {
                    return LedgerTaskStatus.Success;
                }
            }
            else
            {
                // ToList forces the lazy Select to run, so each message is actually dispatched; in
                // this mode each call returns at once after queuing its background publish.
                messages.Select(e => PublishAsync(e)).ToList();
                return LedgerTaskStatus.Success;
            }
        }

        /// <summary>
        /// Throws when disabled or already started, so a second StartAsync without StopAsync fails.
        /// The configuration sets no EntityToTopic or DefaultTopicName, so GetChannelName sees
        /// whatever those properties hold by default.
        /// </summary>
        public virtual async Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken = default)
        {
            if (!Enabled || _isStarted)
            {
                _logger.LogError("LedgerRedisPublisher::StartAsync - exception on  attempting to start disabled subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerRedisPublisher::StartAsync - Attempting to start disabled subscriber component id := {0} instance id := {1}", LedgerInvalidOperationCode.ComponentDisabled, ComponentId, InstanceId);
            }

            _logger.LogInformation("LedgerRedisPublisher::StartAsync - Starting publisher component id := {0} instance id := {1}", ComponentId, InstanceId);

            _redisManager.Config =
                new LedgerManagerRedisConfiguration()
                {
                    ComponentId = ComponentId,
                    InstanceId = InstanceId,
                    ConnectionString = ConnectionString,
                    EstablishNewConnection = EstablishNewConnection
                };

            // A failed initialization leaves the component stopped, so later publish calls throw.
            LedgerTaskStatus result = await _redisManager.InitializeAsync();

            if (result == LedgerTaskStatus.Success)
            {
                _logger.LogInformation("LedgerRedisPublisher::StartAsync - Started publisher component id := {0} instance id := {1}", ComponentId, InstanceId);
                _isStarted = true;
            }
            else
            {
                _logger.LogError("LedgerRedisPublisher::StartAsync - Failed to start publisher component id := {0} instance id := {1}", ComponentId, InstanceId);
                _isStarted = false;
            }

            return result;
        }

        /// <summary>
        /// Needs a started, enabled component. DisposeResources is empty and the manager is not
        /// called, so the shared connection stays cached; a later StartAsync initializes the
        /// manager again.
        /// </summary>
        public Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken = default)
        {
            if (!IsStarted())
            {
                _logger.LogError("LedgerRedisPublisher::StopAsync - exception on  attempting to stop disabled subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerRedisPublisher::StopAsync - Attempting to stop disabled subscriber component id := {0} instance id := {1}", LedgerInvalidOperationCode.ComponentDisabled, ComponentId, InstanceId);
            }

            _logger.LogInformation("LedgerRedisPublisher::StopAsync - Stopping publisher component id := {0} instance id := {1}", ComponentId, InstanceId);
            _isStarted = false;
            DisposeResources();
            _logger.LogInformation("LedgerRedisPublisher::StopAsync - Stopped publisher component id := {0} instance id := {1}", ComponentId, InstanceId);
          
            return Task.FromResult(LedgerTaskStatus.Success);
        }

        protected override void DisposeResources()
        {
            
        }

        /// <summary>
        /// Both conditions are needed, so setting Enabled to false after start blocks both
        /// publishing and stopping.
        /// </summary>
        private bool IsStarted()
        {
            return _isStarted && Enabled;
        }
    }
}
