/*
 * Holds a ledger subscriber's configuration and lifecycle checks: topics, a single-message or
 * batch callback, connection settings and enable flags. Subscribe or BatchSubscribe must run
 * before StartAsync. Each validates topics and callback before storing anything. StartAsync checks
 * that the component is enabled and not started, that topics exist, and that the callback matching
 * LedgerSubscriberDeliveryType is set, then returns Success. StopAsync requires IsStarted. The
 * base only reads the protected _started flag. Every rejected call logs an error and then throws
 * LedgerInvalidOperation with a specific code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config.Interfaces;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.Subscribers
{
    /// <summary>
    /// Base class for a ledger subscriber implementation.
    /// </summary>
    public abstract class LedgerSubscriberBase : LedgerDisposableComponent, ILedgerSubscriber
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Volatile so that a read on one thread sees the latest write from another. Subscribe,
        /// StartAsync and the IsStarted helpers read it without locking.
        /// </summary>
        protected volatile bool _started;
        public LedgerSubscriberBase(ILogger<LedgerSubscriberBase> logger)
        {
            _logger = logger;
            // A fresh GUID per object, so log lines can tell apart instances that share one
            // ComponentId.
            InstanceId = Guid.NewGuid().ToString();
        }

        public string ComponentId { get; set; }
        public string InstanceId { get; }

        /// <summary>
        /// List of topics the component subscribes to.
        /// </summary>
        public IEnumerable<LedgerTopic> Topics { get; set; }

        /// <summary>
        /// Callback function executed when a message is received.
        /// </summary>
        [JsonIgnore]
        public Func<LedgerMessage, CancellationToken, Task> OnMessageReceived { get; set; }

        /// <summary>
        /// Used instead of OnMessageReceived when the delivery type is BatchAnyOrder or
        /// BatchInOrder.
        /// </summary>
        internal Func<IEnumerable<LedgerMessage>, CancellationToken, Task> OnBatchMessagesReceived { get; set; }

        /// <summary>
        /// The connection string to the DB
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// When set to true, a new connection will be established with the DB. If set to false an existing connection will be shared.
        /// </summary>
        public bool EstablishNewConnection { get; set; }

        public LedgerSubscriberDeliveryType LedgerSubscriberDeliveryType { get; set; }
        public LedgerSubscriberReliability LedgerSubscriberReliability { get; set; }
        public string Context { get; set; }
        public bool Enabled { get; set; }
        public bool EnabledDeadLetterQueue { get; set; }

        /// <summary>
        /// Validation runs before assignment, so a rejected call leaves the previous Topics and
        /// callback in place. The delivery type is not checked here; a mismatched callback is only
        /// caught by StartAsync.
        /// </summary>
        public virtual void Subscribe(IEnumerable<LedgerTopic> topics, Func<LedgerMessage, CancellationToken, Task> onMessageReceived)
        {
            ValidateTopicsAndCallback(topics, onMessageReceived, false);
            Topics = topics;
            OnMessageReceived = onMessageReceived;
        }

        /// <summary>
        /// Enables the current subscriber in receiving messages. Must me performed before starting the component using StartAsync()
        /// </summary>
        /// <param name="onMessageReceived">Method to be called when a message is received.</param>
        public virtual void Subscribe(Func<LedgerMessage, CancellationToken, Task> onMessageReceived)
        {
            // Validates the already stored Topics, so Topics must be set first, for example
            // through the property. Otherwise this throws SubscriberNoTopics.
            ValidateTopicsAndCallback(Topics, onMessageReceived, false);
            OnMessageReceived = onMessageReceived;
        }

        public virtual void BatchSubscribe(IEnumerable<LedgerTopic> topics, Func<IEnumerable<LedgerMessage>, CancellationToken, Task> onMessagesReceived)
        {
            ValidateTopicsAndCallback(topics, onMessagesReceived, true);
            Topics = topics;
            OnBatchMessagesReceived = onMessagesReceived;
        }

        public virtual void BatchSubscribe(Func<IEnumerable<LedgerMessage>, CancellationToken, Task> onMessagesReceived)
        {
            // Like the single-message overload, this needs Topics to be set beforehand.
            ValidateTopicsAndCallback(Topics, onMessagesReceived, true);
            OnBatchMessagesReceived = onMessagesReceived;
        }

        /// <summary>
        /// Starts the subscriber component to receive messages on the specified topics.
        /// </summary>
        public virtual Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken = default)
        {
            // One check covers both a disabled subscriber and a second start, and both report
            // ComponentDisabled.
            if (!Enabled || _started)
            {
                _logger.LogError("LedgerSubscriberBase::StartAsync - exception on  attempting to start disabled subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerSubscriberBase::StartAsync - Attempting to start disabled subscriber component id := {0} instance id := {1}",
                    LedgerInvalidOperationCode.ComponentDisabled, ComponentId, InstanceId);
            }
            // Checked again here because the public Topics setter can null or empty the list after
            // Subscribe validated it.
            if (Topics == null || !Topics.Any())
            {
                _logger.LogError("LedgerSubscriberBase::StartAsync - exception NULL or empty topics component id := {0} instance id := {1}", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerSubscriberBase::StartAsync - exception NULL or empty topics component id := {0} instance id := {1}",
                    LedgerInvalidOperationCode.SubscriberNoTopics, ComponentId, InstanceId);
            }
            _logger.LogInformation("LedgerSubscriberBase::StartAsync - Starting subscriber component id := {0} instance id := {1} topics := {2}", ComponentId, InstanceId, GetTopicsLog());

            // Any delivery type other than the two batch kinds is treated as single-message
            // delivery.
            var isBatch = LedgerSubscriberDeliveryType == LedgerSubscriberDeliveryType.BatchAnyOrder || LedgerSubscriberDeliveryType == LedgerSubscriberDeliveryType.BatchInOrder;
            // && binds tighter than ||, so this reads as (batch and no batch callback) or (not
            // batch and no single callback). For example, BatchInOrder with only OnMessageReceived
            // set throws.
            if (isBatch && OnBatchMessagesReceived == null || !isBatch && OnMessageReceived == null)
            {
                _logger.LogError("LedgerSubscriberBase::StartAsync - no callback function specified component id := {0} instance id := {1} ", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerSubscriberBase::StartAsync - no callback function specified component id := {0} instance id := {1}",
                    LedgerInvalidOperationCode.SubscriberChangeTopicsWhileRunning, ComponentId, InstanceId);
            }

            _logger.LogInformation("LedgerSubscriberBase::StartAsync - Started subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
            // The base does no I/O and returns an already completed task.
            return Task.FromResult(LedgerTaskStatus.Success);
        }

        public virtual Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("LedgerSubscriberBase::StopAsync - Stopping subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
            // IsStarted also requires Enabled, so a subscriber flagged started but then disabled
            // cannot be stopped through this method.
            if (!IsStarted())
            {
                _logger.LogError("LedgerSubscriberBase::StopAsync - exception on  attempting to stop disabled subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerSubscriberBase::StopAsync - Attempting to stop disabled subscriber component id := {0} instance id := {1}",
                    LedgerInvalidOperationCode.ComponentDisabled, ComponentId, InstanceId);
            }

            _logger.LogInformation("LedgerSubscriberBase::StopAsync - Stopped subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
            return Task.FromResult(LedgerTaskStatus.Success);
        }

        protected string GetTopicsLog()
        {
            if(Topics == null)
            {
                // An empty string keeps log formatting working when no topics were ever set.
                return "";
            }

            // Produces comma-separated names, such as "a, b" for topics a and b.
            return string.Join(", ", Topics.Select(x => x.TopicName));
        }

        protected bool IsStarted()
        {
            return _started && Enabled;
        }

        protected bool IsDeadLetterStarted()
        {
            // Dead-letter processing counts as started only when the subscriber is started and
            // EnabledDeadLetterQueue is set.
            return _started && EnabledDeadLetterQueue;
        }

        /// <summary>
        /// The generic TIn lets one check serve both LedgerMessage and
        /// IEnumerable&lt;LedgerMessage&gt; callbacks. The checks run in a fixed order (topics,
        /// then started state, then callback), so missing topics are reported before a missing
        /// callback. isBatch only selects the error code.
        /// </summary>
        private void ValidateTopicsAndCallback<TIn>(IEnumerable<LedgerTopic> topics, Func<TIn, CancellationToken, Task> onMessagesReceived, bool isBatch)
        {
            if (topics == null || !topics.Any())
            {
                _logger.LogError("LedgerSubscriberBase::Subscribe - exception NULL or empty topics component id := {0} instance id := {1}", ComponentId, InstanceId);
                throw new LedgerInvalidOperation("LedgerSubscriberBase::Subscribe - exception NULL or empty topics component id := {0} instance id := {1}",
                    LedgerInvalidOperationCode.SubscriberNoTopics, ComponentId, InstanceId);
            }

            // Blocks topic and callback changes while running, so the subscription stays fixed
            // until the subscriber is no longer started.
            if (_started)
            {
                _logger.LogError("LedgerSubscriberBase::Subscribe - exception on attempting to change the subscribed topics while started component id := {0} instance id := {1} topics := {2}", ComponentId, InstanceId, GetTopicsLog());
                throw new LedgerInvalidOperation("LedgerSubscriberBase::Subscribe - exception on attempting to change the subscribed topics while started component id := {0} instance id := {1} topics := {2}",
                    LedgerInvalidOperationCode.SubscriberChangeTopicsWhileRunning, ComponentId, InstanceId, GetTopicsLog());
            }

            if (onMessagesReceived == null)
            {
                _logger.LogError("LedgerSubscriberBase::Subscribe - no callback function specified component id := {0} instance id := {1} ", ComponentId, InstanceId);
                // Batch registrations report SubscriberNoBatchCallbackHandler, and single-message
                // ones report SubscriberNoCallbackHandler.
                throw new LedgerInvalidOperation("LedgerSubscriberBase::Subscribe - no callback function specified component id := {0} instance id := {1}",
                    isBatch ? LedgerInvalidOperationCode.SubscriberNoBatchCallbackHandler : LedgerInvalidOperationCode.SubscriberNoCallbackHandler, ComponentId, InstanceId);
            }
        }
    }
}
