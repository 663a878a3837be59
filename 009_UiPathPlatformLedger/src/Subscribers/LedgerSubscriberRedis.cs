/*
 * Subscribes a ledger subscriber to the Redis channels for its topics through an injected
 * ILedgerRedisManager. StartAsync first runs the base start, then configures the manager and
 * points its callback at the base class's OnMessageReceived. It then initializes the connection
 * and subscribes, and it sets the started flag only when both steps succeed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Managers;

namespace UiPath.Platform.Ledger.Subscribers
{
    public sealed class LedgerSubscriberRedis : LedgerSubscriberBase
    {
        private ILedgerRedisManager _redisManager;
        private readonly ILogger _logger;

        public LedgerSubscriberRedis(ILogger<LedgerSubscriberRedis> logger, ILedgerRedisManager redisManager) : base(logger)
        {
            _logger = logger;
            _redisManager = redisManager;
        }

        public override async Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken = default)
        {
            await  base.StartAsync(cancellationToken);

            _logger.LogInformation("LedgerSubscriberRedis::StartAsync - Starting Subscriber component id := {0} instance id := {1} topics := {2} connection string := {3} establish new connection := {4}", ComponentId, InstanceId, GetTopicsLog(), LedgerManagerRedis.GetSafeConnectionString(ConnectionString), EstablishNewConnection);

            _redisManager.Config =
                new LedgerManagerRedisConfiguration()
                {
                    ComponentId = ComponentId,
                    InstanceId = InstanceId,
                    ConnectionString = ConnectionString,
                    EstablishNewConnection = EstablishNewConnection
                };
            
            // Must be set before SubscribeAsync, because the manager invokes it for each incoming
            // message; the wrapper awaits the base handler, passing default as its second
            // argument, and always reports true.
            _redisManager.OnMessageReceived = async message => { await OnMessageReceived(message, default); return true; };

            LedgerTaskStatus result = await _redisManager.InitializeAsync();

            if (result == LedgerTaskStatus.Success)
            {
                // Subscription is tried only after a successful initialization, and its status
                // decides whether the component counts as started.
                result = await _redisManager.SubscribeAsync(Topics);
            }

            if (result == LedgerTaskStatus.Success)
            {
                _logger.LogInformation("LedgerSubscriberRedis::StartAsync - Started subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
                _started = true;
            }
            else
            {
                _logger.LogError("LedgerSubscriberRedis::StartAsync - Failed to start subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
                _started = false;
            }

            return result;
        }

        public override Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken = default)
        {
            // The base StopAsync task is not awaited. No call reaches the manager, so the channel
            // subscriptions made in StartAsync stay registered, and incoming messages still reach
            // the callback.
            base.StopAsync(cancellationToken);

            _logger.LogInformation("LedgerSubscriberRedis::StopAsync - Stopping subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
            DisposeResources();
            _started = false;
            _logger.LogInformation("LedgerSubscriberRedis::StopAsync - Stopped subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);

            return Task.FromResult(LedgerTaskStatus.Success);
        }

        protected override void DisposeResources()
        {
            
        }
    }
}
