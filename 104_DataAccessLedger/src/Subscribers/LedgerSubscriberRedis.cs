/*
 * Runs a subscriber over a Redis connection manager. StartAsync first runs the base checks, then
 * copies its own IDs and connection settings into the manager's configuration. It hands over the
 * message callback, initializes the manager, subscribes the topics, and sets _started only when
 * both steps report Success. StopAsync runs the base stop check, calls DisposeResources and clears
 * _started.
 */
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config;
using DataAccess.Ledger.Interfaces;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;

namespace DataAccess.Ledger.Subscribers
{
    /// <summary>
    /// Implements a Redis subscriber
    /// </summary>

    public sealed class LedgerSubscriberRedis : LedgerSubscriberBase
    {
        #region Data
        /// <summary>
        /// Injected per instance. Under the factory's transient registrations, each subscriber gets
        /// its own manager object.
        /// </summary>
        private ILedgerRedisManager _redisManager;
        private readonly ILogger _logger;
        #endregion

        #region Constructors
        public LedgerSubscriberRedis(ILogger<LedgerSubscriberRedis> logger,ILedgerRedisManager redisManager):base(logger)
        {
            _logger = logger;
             _redisManager = redisManager;
        }        
        #endregion
        #region ILedgerSubscriber
        
        /// <summary>
        /// Start consuming
        /// </summary>
        public override async Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // The base throws for a disabled, already started, topic-less or callback-less
            // subscriber before the manager is touched.
            await base.StartAsync(cancellationToken);
            LedgerTaskStatus status = LedgerTaskStatus.Success;
            
            _logger.LogInformation("LedgerSubscriberRedis::StartAsync - Starting Subscriber component id := {0} instance id := {1} topics := {2} establish new connection := {3}", 
                                     ComponentId, InstanceId, GetTopicsLog(),EstablishNewConnection);
            // The manager's configuration is rebuilt on each start from the properties the factory
            // copied onto this subscriber.
            _redisManager.Config = new LedgerManagerRedisConfiguration {
                ComponentId = ComponentId,InstanceId=InstanceId, ConnectionString = ConnectionString ,EstablishNewConnection=EstablishNewConnection};

            // Set callback for connection manager
            _redisManager.OnMessageReceived = OnMessageReceived;

            // Setup connection manager
            status =await _redisManager.InitializeAsync();

            // Subscription is attempted only after a successful initialize. A failing status from
            // either step is returned to the caller rather than thrown.
            if (status == LedgerTaskStatus.Success) 
            {
                 status = await _redisManager.SubscribeAsync(Topics);
                }
            if (status == LedgerTaskStatus.Success)
            {
                _logger.LogInformation("LedgerSubscriberRedis::StartAsync - Started subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);

                _started = true;
            }
            else
            {                
                _logger.LogError("LedgerSubscriberRedis::StartAsync - Failed to start subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
                // Leaving _started false lets a later StartAsync retry pass the base guard.
                _started = false;
            }             
            return status;
        }
        public override Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken= default(CancellationToken))
        {
            // The base method throws synchronously when not started, so stopping an unstarted
            // subscriber raises before DisposeResources runs.
            base.StopAsync(cancellationToken);
            _logger.LogInformation("LedgerSubscriberRedis::StopAsync - Stopping subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
            // DisposeResources has an empty body in this class, so this call releases nothing and
            // the manager reference is kept.
            DisposeResources();
            _started = false;
            _logger.LogInformation("LedgerSubscriberRedis::StopAsync - Stopped subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
            return Task.FromResult(LedgerTaskStatus.Success);
        }
        #endregion
        /// <summary>
        /// Dispose managed resources if any, clear references
        /// </summary>
        protected override void DisposeResources()
        {
        }
    }
}
