/*
 * Chains a subscriber to a provider so that each received message's entity is committed through
 * the provider's CommitAsync. StartAsync assigns ProcessMessageAsync as the subscriber's
 * OnMessageReceived callback, then starts the provider and after it the subscriber. StopAsync
 * stops the subscriber first and then the provider. Both methods throw LedgerInvalidOperation with
 * ComponentDisabled when Enabled is false, and return Fail when a part is null or reports Fail.
 * Unlike the publisher path, every message waits for its commit, whatever the reliability
 * settings.
 */
using Microsoft.Extensions.Logging;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Subscribers;

namespace UiPath.Platform.Ledger.SubProv;

public class LedgerSubProv : ILedgerSubProv
{
    private readonly ILogger Logger;

    public LedgerSubProv(ILogger<LedgerSubProv> logger)
    {
        Logger = logger;
        // A new GUID per object separates instances with the same ComponentId in the logs.
        InstanceId = Guid.NewGuid().ToString();
    }

    public string ComponentId { get; set; }
    public string InstanceId { get; }
    public ILedgerProvider Provider { get; set; }
    public ILedgerSubscriber Subscriber { get; set; }
    /// <summary>
    /// False by default, so StartAsync and StopAsync throw until a caller enables the component.
    /// </summary>
    public bool Enabled { get; set; } = false;

    public async Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken = default)
    {
        if (!Enabled)
        {
            Logger.LogError("LedgerSubProv::StartAsync - exception on  attempting to start disabled SubProv component id := {0} instance id := {1}", ComponentId, InstanceId);
            throw new LedgerInvalidOperation("LedgerSubProv::StartAsync - Attempting to start disabled SubProv component id := {0} instance id := {1}", LedgerInvalidOperationCode.ComponentDisabled, ComponentId, InstanceId);
        }
        Logger.LogInformation("LedgerSubProv::StartAsync - Starting SubProv component id := {0} instance id := {1}", ComponentId, InstanceId);
        // Fails without logging and before the callback is set, so a missing part leaves the
        // subscriber unwired.
        if (Provider is null || Subscriber is null)
        {
            return LedgerTaskStatus.Fail;
        }
        var topics = new List<LedgerTopic>();
        //point the subscriber to the work to do
        ((LedgerSubscriberBase)Subscriber).OnMessageReceived = ProcessMessageAsync;

        var taskResult = await Provider.StartAsync(cancellationToken);
        if (taskResult is LedgerTaskStatus.Fail)
        {
            // The provider's own ComponentId is logged so the failing part can be identified.
            Logger.LogError("LedgerSubProv::StartAsync - Failed to Start SubProv component id := {0} instance id := {1} provider id {2}", ComponentId, InstanceId, Provider.ComponentId);
            return LedgerTaskStatus.Fail;
        }
        //start the provider before the subscriber to avoid a corner case when a subscriber responds to an initial message discovery
        taskResult = await Subscriber.StartAsync(cancellationToken);
        // If the subscriber fails to start, the provider started above is not stopped here.
        if (taskResult is LedgerTaskStatus.Fail)
        {
            Logger.LogError("LedgerSubProv::StartAsync - Failed to Start SubProv component id := {0} instance id := {1} subscriber id {2}", ComponentId, InstanceId, Subscriber.ComponentId);
            return LedgerTaskStatus.Fail;
        }
        Logger.LogInformation("LedgerSubProv::StartAsync - Started SubProv component id := {0} instance id := {1}", ComponentId, InstanceId);
        return LedgerTaskStatus.Success;
    }
    public async Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken = default)
    {
        if (!Enabled)
        {
            Logger.LogError("LedgerSubProv::StartAsync - exception on  attempting to stop disabled SubProv component id := {0} instance id := {1}", ComponentId, InstanceId);
            throw new LedgerInvalidOperation("LedgerSubProv::StartAsync - Attempting to stop disabled SubProv component id := {0} instance id := {1}", LedgerInvalidOperationCode.ComponentDisabled, ComponentId, InstanceId);
        }
        Logger.LogInformation("LedgerSubProv::StopAsync - Stopping SubProv component id := {0} instance id := {1}", ComponentId, InstanceId);
        // Unlike StartAsync, each part is checked on its own so the log names which one is null.
        if (Provider is null)
        {
            Logger.LogError("LedgerSubProv::StopAsync - Failed to Stop NULL Provider SubProv component id := {0} instance id := {1}", ComponentId, InstanceId);
            return LedgerTaskStatus.Fail;
        }
        if (Subscriber is null)
        {
            Logger.LogError("LedgerSubProv::StopAsync - Failed to Stop NULL Subscriber SubProv component id := {0} instance id := {1}", ComponentId, InstanceId);
            return LedgerTaskStatus.Fail;
        }
        // The subscriber stops before the provider, and both stops are awaited even if the first
        // fails; Success requires both to report Success.
        var subTaskResult = await Subscriber.StopAsync(cancellationToken);
        var taskResult = await Provider.StopAsync(cancellationToken);
        if (subTaskResult is LedgerTaskStatus.Success && taskResult is LedgerTaskStatus.Success)
        {
            Logger.LogInformation("LedgerSubProv::StopAsync - Stopped SubProv component id := {0} instance id := {1}", ComponentId, InstanceId);
            return LedgerTaskStatus.Success;
        }
        Logger.LogError("LedgerSubProv::StopAsync - Failed to Stop SubProv component id := {0} instance id := {1}", ComponentId, InstanceId);
        return LedgerTaskStatus.Fail;
    }

    /// <summary>
    /// Always awaits the commit before returning, so the result reflects the provider's outcome,
    /// and an exception from CommitAsync propagates to whatever invoked the callback.
    /// </summary>
    private async Task<bool> ProcessMessageAsync(LedgerMessage message, CancellationToken ct = default)
    {
        Logger.LogDebug("LedgerSubProv::ProcessMesasgeAsync - component id := {0} instance id := {1} message id := {2} ledger id := {3}", ComponentId, InstanceId, message.MessageId, message.Entity.LedgerId);
        //We need to wait for our end of the flow and handle exceptions only after that
        var commitResult = await Provider.CommitAsync(message.Entity);
        // Any non-negative commit result counts as success: 0 or 5 returns true, -1 returns false.
        return commitResult >= 0;
    }
}
