/*
 * Links a subscriber to a publisher so that each message the subscriber receives is republished.
 * StartAsync installs ProcessMessasgeAsync as the subscriber's message callback, then starts the
 * publisher and after it the subscriber. StopAsync stops both at once. Whether a received message
 * waits for its publish depends on the pair of reliability modes. Publisher, Subscriber and
 * Enabled must be set before StartAsync, and the subscriber must derive from LedgerSubscriberBase
 * for the callback cast.
 */
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config;
using DataAccess.Ledger.Interfaces;
using DataAccess.Ledger.Publishers;
using DataAccess.Ledger.Subscribers;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DataAccess.Ledger.PubSub
{
    public class LedgerPubSub : ILedgerPubSub
    {
        private readonly ILogger Logger;
        /// <summary>
        /// The instance id is fixed once here, unlike the config classes, whose ids change on each
        /// read.
        /// </summary>
        public LedgerPubSub(ILogger<LedgerPubSub> logger)
        {
            Logger = logger;
            InstanceId = Guid.NewGuid().ToString();
        }


        public LedgerComponentType LedgerComponentType => LedgerComponentType.LedgerPubSub;
        public string ComponentId { get; set; }
        public string InstanceId { get; }
        public ILedgerPublisher Publisher { get; set; }
        public ILedgerSubscriber Subscriber { get; set; }
        public bool Enabled { get; set; }
        public LedgerComponentClassType LedgerComponentClassType { get; set; }

        public async Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken = default)
        {
            // Starting a disabled component throws LedgerInvalidOperation instead of returning
            // Fail.
            if (!Enabled)
            {
                Logger.LogError("LedgerPubSub::StartAsync - exception on  attempting to start disabled PubSub component id := {0} instance id := {1}", ComponentId, InstanceId );
                throw new LedgerInvalidOperation("LedgerPubSub::StartAsync - Attempting to start disabled PubSub component id := {0} instance id := {1}", LedgerInvalidOperationCode.ComponentDisabled, new object[] { this.ComponentId, this.InstanceId});
            }

            Logger.LogInformation("LedgerPubSub::StartAsync - Starting PubSub component id := {0} instance id := {1}", ComponentId, InstanceId);

            // A null publisher or subscriber returns Fail without logging and without starting
            // either side.
            if ((this.Publisher == null) || (this.Subscriber == null))
            {
                return LedgerTaskStatus.Fail;
            }

            ((LedgerSubscriberBase)this.Subscriber).OnMessageReceived = ProcessMessasgeAsync;

            // The publisher starts first, so it is already running when the subscriber begins
            // delivering. If the publisher fails, the subscriber is never started.
            if ((await this.Publisher.StartAsync(cancellationToken)) == LedgerTaskStatus.Fail)
            {
                Logger.LogError("LedgerPubSub::StartAsync - Failed to Start PubSub component id := {0} instance id := {1}", ComponentId, InstanceId);
                return LedgerTaskStatus.Fail;
            }

            // If the subscriber fails here, the publisher stays started and nothing stops it.
            if ((await this.Subscriber.StartAsync(cancellationToken)) == LedgerTaskStatus.Fail)
            {
                Logger.LogError("LedgerPubSub::StartAsync - Failed to Start PubSub component id := {0} instance id := {1}", ComponentId, InstanceId);
                return LedgerTaskStatus.Fail;
            }

            Logger.LogInformation("LedgerPubSub::StartAsync - Started PubSub component id := {0} instance id := {1}", ComponentId, InstanceId);
            return LedgerTaskStatus.Success;
        }

        public async Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken = default)
        {
            if (!Enabled)
            {
                Logger.LogError("LedgerSubProv::StopAsync - exception on  attempting to stop disabled PubSub component id := {0} instance id := {1}", this.ComponentId, this.InstanceId);
                throw new LedgerInvalidOperation("LedgerPubSub::StopAsync - Attempting to stop disabled PubSub component id := {0} instance id := {1}", LedgerInvalidOperationCode.ComponentDisabled, new object[] { this.ComponentId, this.InstanceId });
            }

            Logger.LogInformation("LedgerPubSub::StopAsync - Stopping PubSub component id := {0} instance id := {1}", ComponentId, InstanceId);

            if (this.Publisher == null)
            {
                Logger.LogError("LedgerPubSub::StopAsync - Failed to stop PubSub, NULL publisher component id := {0} instance id := {1}", ComponentId, InstanceId);
                return LedgerTaskStatus.Fail;
            }

            if (this.Subscriber == null)
            {
                Logger.LogError("LedgerPubSub::StopAsync - Failed to stop PubSub, NULL subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
                return LedgerTaskStatus.Fail;
            }

            // Both stop calls begin before either is awaited, so they run concurrently.
            var ptask = this.Publisher.StopAsync(cancellationToken);
            var stask = this.Subscriber.StopAsync(cancellationToken);

            // WhenAll returns results in argument order, so results[0] is the subscriber and
            // results[1] is the publisher; both must succeed. If either task throws, the exception
            // propagates from this await.
            var results = await Task.WhenAll(stask, ptask);
            if ((results[0] == LedgerTaskStatus.Success) && (results[1] == LedgerTaskStatus.Success))
            {
                Logger.LogInformation("LedgerPubSub::StopAsync - Stopped PubSub component id := {0} instance id := {1}", ComponentId, InstanceId);
                return LedgerTaskStatus.Success;
            }

            Logger.LogError("LedgerPubSub::StopAsync - Failed to stop PubSub component id := {0} instance id := {1}", ComponentId, InstanceId);
            return LedgerTaskStatus.Fail;
        }


        /// <summary>
        /// This is the callback given to the subscriber, and its bool goes back to the subscriber
        /// as the outcome for the message. message.Entity must be non-null because the debug log
        /// reads its LedgerId.
        /// </summary>
        private async Task<bool> ProcessMessasgeAsync(LedgerMessage message)
        {
            Logger.LogDebug("LedgerPubSub::ProcessMessasgeAsync - message id := {0} ledger id := {1}", message.MessageId, message.Entity.LedgerId );

            // Only the pair Wait and AckOnSuccess awaits the publish. It returns true only when
            // the publish reports Success, so a failed publish yields false.
            if ((Publisher.LedgerPublisherReliability == LedgerPublisherReliability.Wait) && (Subscriber.LedgerSubscriberReliability == LedgerSubscriberReliability.AckOnSuccess))
            {                
                return ( await Publisher.PublishAsync(message) == LedgerTaskStatus.Success) ? true : false;
            }
            else
            {
                // In every other combination the publish task is not awaited and true is returned
                // at once. The publish result therefore has no effect on the outcome.
                Publisher.PublishAsync(message);
                return true;
            }
        }
    }
}
