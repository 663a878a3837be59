/*
 * Holds the common settings and lifecycle guards for ledger subscribers. Subscribe validates and
 * stores the topics and callback. StartAsync and StopAsync check enabled state, started state,
 * topics and callback, log, and then return a completed Success. They throw LedgerInvalidOperation
 * on any violation. The base never sets or clears _started. A derived class sets it after its own
 * start work succeeds, and the base checks rely on it. Each instance gets its own GUID instance
 * ID, which is logged with the component ID in every message.
 */
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config.Interfaces;
using DataAccess.Ledger.Interfaces;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DataAccess.Ledger.Subscribers
{
    /// <summary>
    /// Base class for subscribers.
    /// </summary>

    public abstract class LedgerSubscriberBase : LedgerDisposableComponent, ILedgerSubscriber, ILedgerSubscriberConfiguration
    {
        #region Data
        
        /// <summary>
        /// Typed to the base class, while derived classes keep their own logger, so base messages
        /// and derived messages carry different categories.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Started flag
        /// </summary>
        protected volatile bool _started;
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>        
        public LedgerSubscriberBase(ILogger<LedgerSubscriberBase> logger)
        {
            _logger = logger;
            // A new GUID per object, so two subscribers built from the same configured component
            // ID are still told apart in logs.
            InstanceId = Guid.NewGuid().ToString();
        }
        #endregion

        #region Public Interface - ILedgerSubscriber
        /// <summary>
        /// Ledger Component Type
        /// </summary>
        public LedgerComponentType LedgerComponentType { get; }

        /// <summary>
        /// Subscriber component ID
        /// </summary>
        public string ComponentId { get; set; }

        /// <summary>
        /// Subscriber instance ID
        /// </summary>
        public string InstanceId { get; }

        /// <summary>
        /// List of topics
        /// </summary>

        public IEnumerable<LedgerTopic> Topics { get; set; }

        /// <summary>
        /// Receive message callback.
        /// </summary>
        [JsonIgnore]
        public Func<LedgerMessage, Task<bool>> OnMessageReceived { get; set; }

        /// <summary>
        /// ConnectionString
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Flag: force a new connection
        /// </summary>

        public bool EstablishNewConnection { get; set; }

        /// <summary>
        /// Subscriber delivery type-notify or consume
        /// </summary>
        public LedgerSubscriberDeliveryType LedgerSubscriberDeliveryType { get; set; }

        /// <summary>
        /// Required reliability
        /// </summary>
        public LedgerSubscriberReliability LedgerSubscriberReliability { get; set; }

        /// <summary>
        /// Subscriber context
        /// </summary>
        public string Context { get; set; }

        /// <summary>
        /// Enabled flag
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Component class type
        /// </summary>
        public LedgerComponentClassType LedgerComponentClassType { get; set; }

        
        /// <summary>
        /// Topics subscribe operation
        /// </summary>
        /// <param name="topics"></param>
        /// <param name="onMessageReceived"></param>
        public virtual void Subscribe(IEnumerable<LedgerTopic> topics, Func<LedgerMessage, Task<bool>> onMessageReceived)
        {
            // Any() enumerates the sequence once here. The sequence is then stored by reference,
            // so a lazy sequence is enumerated again in StartAsync and GetTopicsLog.
            if (topics == null || topics.Any() == false)
            {
                _logger.LogError("LedgerSubscriberBase::Subscribe - exception NULL or empty topics component id := {0} instance id := {1}", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerSubscriberBase::Subscribe - exception NULL or empty topics component id := {0} instance id := {1}",
                        LedgerInvalidOperationCode.SubscriberNoTopics, ComponentId, InstanceId);

            }
            // Topics and callback may be replaced only while not started. A derived class that
            // sets _started makes this guard active.
            if (_started)
            {
                _logger.LogError("LedgerSubscriberBase::Subscribe - exception on attempting to change the subscribed topics while started component id := {0} instance id := {1} topics := {2}", ComponentId, InstanceId, GetTopicsLog());
                throw new LedgerInvalidOperation("LedgerSubscriberBase::Subscribe - exception on attempting to change the subscribed topics while started component id := {0} instance id := {1} topics := {2}",
                       LedgerInvalidOperationCode.SubscriberChangeTopicsWhileRunning, ComponentId, InstanceId, GetTopicsLog());
            }

            // Checked after the topic and started checks, so with several faults the first failing
            // rule decides which exception is thrown.
            if (onMessageReceived == null)
            {
                _logger.LogError("LedgerSubscriberBase::Subscribe - no callback function specified component id := {0} instance id := {1} ", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerSubscriberBase::Subscribe - no callback function specified component id := {0} instance id := {1}",
                      LedgerInvalidOperationCode.SubscriberChangeTopicsWhileRunning, ComponentId, InstanceId);
            }
            // Both are assigned only after all checks pass, so a failed call leaves the previous
            // topics and callback untouched.
            Topics = topics;
            OnMessageReceived = onMessageReceived;
        }

        /// <summary>
        /// Start subscriber.
        /// </summary>
        public virtual Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // One check covers two cases: a disabled subscriber and one already started. Both
            // throw with the ComponentDisabled code.
            if (!Enabled || _started)
            {
                _logger.LogError("LedgerSubscriberBase::StartAsync - exception on  attempting to start disabled subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerSubscriberBase::StartAsync - Attempting to start disabled subscriber component id := {0} instance id := {1}",
                      LedgerInvalidOperationCode.ComponentDisabled, ComponentId, InstanceId);
            }
            // Rechecked because Topics has a public setter and may have been set or cleared
            // without going through Subscribe.
            if (Topics == null || Topics.Any() == false)
            {
                _logger.LogError("LedgerSubscriberBase::StartAsync - exception NULL or empty topics component id := {0} instance id := {1}", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerSubscriberBase::StartAsync - exception NULL or empty topics component id := {0} instance id := {1}",
                        LedgerInvalidOperationCode.SubscriberNoTopics, ComponentId, InstanceId);

            }
            _logger.LogInformation("LedgerSubscriberBase::StartAsync - Starting subscriber component id := {0} instance id := {1} topics := {2}", ComponentId, InstanceId,GetTopicsLog());

            // The callback check comes after the "Starting" log, so a failing start still logs
            // that line first.
            if (OnMessageReceived == null)
            {
                _logger.LogError("LedgerSubscriberBase::StartAsync - no callback function specified component id := {0} instance id := {1} ", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerSubscriberBase::StartAsync - no callback function specified component id := {0} instance id := {1}",
                      LedgerInvalidOperationCode.SubscriberChangeTopicsWhileRunning, ComponentId, InstanceId);
            }

            _logger.LogInformation("LedgerSubscriberBase::StartAsync - Started subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);;
             // Completes synchronously. A derived override that awaits this call gets the
             // exceptions above before doing any work of its own.
             return Task.FromResult(LedgerTaskStatus.Success);
        }

        /// <summary>
        /// Stop subscriber.
        /// </summary>
        public virtual Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            _logger.LogInformation("LedgerSubscriberBase::StopAsync - Stopping subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
            // Throws unless both _started and Enabled are true, so setting Enabled to false on a
            // running subscriber makes StopAsync throw.
            if (!IsStarted())
            {
                _logger.LogError("LedgerSubscriberBase::StopAsync - exception on  attempting to stop disabled subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerSubscriberBase::StopAsync - Attempting to stop disabled subscriber component id := {0} instance id := {1}",
                      LedgerInvalidOperationCode.ComponentDisabled, ComponentId, InstanceId);
            }
            // The base leaves _started unchanged. The derived stop must clear it.
            _logger.LogInformation("LedgerSubscriberBase::StopAsync - Stopped subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);;
            return Task.FromResult(LedgerTaskStatus.Success);
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Build topics trail
        /// </summary>
        /// <returns></returns>
        protected string GetTopicsLog()
        {
            // A null topic list gives an empty string. Topics named A and B give "A, B".
            if (Topics == null)
                return "";
            return string.Join(", ", Topics.Select(x => x.TopicName)); 
        }
        /// <summary>
        /// Check that subscriber is active
        /// </summary>
        /// <returns></returns>
        protected bool IsStarted()
        {
            // Requires both flags, so a subscriber that has started but was disabled afterward
            // counts as not started.
            return _started && Enabled;
        }
        #endregion
    }
}
