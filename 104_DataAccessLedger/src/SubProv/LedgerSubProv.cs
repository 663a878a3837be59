/*
 * Links a subscriber to a provider so that each message the subscriber receives is committed to
 * the ledger through the provider. StartAsync installs ProcessMesasgeAsync as the subscriber's
 * message callback, then starts the provider and after it the subscriber. StopAsync stops both
 * concurrently. Enabled, Provider and Subscriber must be set before starting, and the subscriber
 * must derive from LedgerSubscriberBase for the callback cast.
 */
using System;
using System.Threading.Tasks;

using DataAccess.Ledger.Subscribers;
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Interfaces;
using System.Threading;
using Microsoft.Extensions.Logging;


namespace DataAccess.Ledger.SubProv
{
    public class LedgerSubProv : ILedgerSubProv
    {
        private readonly ILogger Logger;
        /// <summary>
        /// InstanceId is generated once per object and stays fixed.
        /// </summary>
        public LedgerSubProv(ILogger<LedgerSubProv> logger)
        {
            Logger = logger;
            InstanceId = Guid.NewGuid().ToString();
        }


        public LedgerComponentType LedgerComponentType => LedgerComponentType.LedgerSubProv;
        public string ComponentId { get; set; }
        public string InstanceId { get; }

        public ILedgerProvider Provider { get; set; }
        public ILedgerSubscriber Subscriber { get; set; }
        public bool Enabled { get; set; }
        public LedgerComponentClassType LedgerComponentClassType { get; set; }

        public async Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken = default)
        {
            // A disabled component throws LedgerInvalidOperation instead of returning Fail.
            if (!Enabled)
            {
                Logger.LogError("LedgerSubProv::StartAsync - exception on  attempting to start disabled SubProv component id := {0} instance id := {1}", this.ComponentId, this.InstanceId);
                throw new LedgerInvalidOperation("LedgerSubProv::StartAsync - Attempting to start disabled SubProv component id := {0} instance id := {1}", LedgerInvalidOperationCode.ComponentDisabled, new object[] { this.ComponentId, this.InstanceId });
            }

            Logger.LogInformation("LedgerSubProv::StartAsync - Starting SubProv component id := {0} instance id := {1}", this.ComponentId, this.InstanceId );
            
            // If either part is null, Fail is returned before the callback is installed or
            // anything starts.
            if ((this.Provider == null) || (this.Subscriber == null))
            {
                return LedgerTaskStatus.Fail;
            }

            ((LedgerSubscriberBase)this.Subscriber).OnMessageReceived = ProcessMesasgeAsync;

            // The provider starts first, so commits can be made once the subscriber begins
            // delivering. If the provider fails, the subscriber is never started.
            if ((await this.Provider.StartAsync(cancellationToken)) == LedgerTaskStatus.Fail)
            {
                Logger.LogError("LedgerSubProv::StartAsync - Failed to Start SubProv component id := {0} instance id := {1} provider id {2}", this.ComponentId, this.InstanceId, this.Provider.ComponentId);
                return LedgerTaskStatus.Fail;
            }

            // A subscriber failure returns Fail with the provider still started.
            if ((await this.Subscriber.StartAsync(cancellationToken)) == LedgerTaskStatus.Fail)
            {
                Logger.LogError("LedgerSubProv::StartAsync - Failed to Start SubProv component id := {0} instance id := {1} subscriber id {2}", this.ComponentId, this.InstanceId, this.Subscriber.ComponentId );
                return LedgerTaskStatus.Fail;
            }
            Logger.LogInformation("LedgerSubProv::StartAsync - Started SubProv component id := {0} instance id := {1}", ComponentId, InstanceId );
            return LedgerTaskStatus.Success;
        }

        public async Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken = default)
        {
            if (!Enabled)
            {
                Logger.LogError("LedgerSubProv::StartAsync - exception on  attempting to stop disabled SubProv component id := {0} instance id := {1}", this.ComponentId, this.InstanceId);
                throw new LedgerInvalidOperation("LedgerSubProv::StartAsync - Attempting to stop disabled SubProv component id := {0} instance id := {1}", LedgerInvalidOperationCode.ComponentDisabled, new object[] { this.ComponentId, this.InstanceId });
            }

            Logger.LogInformation("LedgerSubProv::StopAsync - Stopping SubProv component id := {0} instance id := {1}", ComponentId, InstanceId);

            if (this.Provider == null)
            {
                Logger.LogError("LedgerSubProv::StopAsync - Failed to Stop NULL Provider SubProv component id := {0} instance id := {1}", ComponentId, InstanceId);
                return LedgerTaskStatus.Fail;
            }

            if (this.Subscriber == null)
            {
                Logger.LogError("LedgerSubProv::StopAsync - Failed to Stop NULL Subscriber SubProv component id := {0} instance id := {1}", ComponentId, InstanceId);
                return LedgerTaskStatus.Fail;
            }

            // Both stop calls begin before either is awaited, so they run concurrently.
            var ptask = this.Provider.StopAsync(cancellationToken);
            var stask = this.Subscriber.StopAsync(cancellationToken);

            // Results follow the WhenAll argument order: results[0] is the subscriber and
            // results[1] is the provider, and both must be Success. An exception from either task
            // propagates from this await.
            var results = await Task.WhenAll(stask, ptask);
            if ((results[0] == LedgerTaskStatus.Success) && (results[1] == LedgerTaskStatus.Success) )
            {
                Logger.LogInformation("LedgerSubProv::StopAsync - Stopped SubProv component id := {0} instance id := {1}", ComponentId, InstanceId);
                return LedgerTaskStatus.Success;
            }


            Logger.LogError("LedgerSubProv::StopAsync - Failed to Stop SubProv component id := {0} instance id := {1}", ComponentId, InstanceId);
            return LedgerTaskStatus.Fail;
        }

        /// <summary>
        /// This is the callback handed to the subscriber, and the returned bool is the message
        /// outcome given back to it. message.Entity must be non-null, as both the log and the
        /// commit use it.
        /// </summary>
        private async Task<bool> ProcessMesasgeAsync(LedgerMessage message)
        {
            Logger.LogDebug("LedgerSubProv::ProcessMesasgeAsync - component id := {0} instance id := {1} message id := {2} ledger id := {3}", this.ComponentId, this.InstanceId, message.MessageId, message.Entity.LedgerId );

            // Only a negative commit count gives false; 0 or more gives true. For example, a
            // commit returning 1 gives true, and a disabled LedgerEFSqlProvider, which returns 0,
            // also gives true.
            return (await this.Provider.CommitAsync(message.Entity) < 0) ? false : true;
        }

    }
}
