/*
 * Chains a subscriber to a publisher so that every message the subscriber receives is handed to
 * the publisher's PublishAsync. StartAsync installs ProcessMessageAsync as the subscriber's
 * OnMessageReceived callback, starts the publisher and then the subscriber, while StopAsync stops
 * the subscriber first and then the publisher. Both throw LedgerInvalidOperation with
 * ComponentDisabled while Enabled is false, and both return Fail when either part is null or
 * reports Fail. The reliability settings of both parts decide whether the callback waits for the
 * publish result.
 */
using Microsoft.Extensions.Logging;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Subscribers;

namespace UiPath.Platform.Ledger.PubSub;

public class LedgerPubSub : ILedgerPubSub
{
    private readonly ILogger Logger;

    public LedgerPubSub(ILogger<LedgerPubSub> logger)
    {
        Logger = logger;
        // A fresh GUID per object lets log lines tell apart instances that share a ComponentId.
        InstanceId = Guid.NewGuid().ToString();
    }
    public string ComponentId { get; set; }
    public string InstanceId { get; }
    public ILedgerPublisher Publisher { get; set; }
    public ILedgerSubscriber Subscriber { get; set; }
    /// <summary>
    /// Starts false, so the caller must set it to true before StartAsync or StopAsync, or they
    /// throw.
    /// </summary>
    public bool Enabled { get; set; } = false;
    public async Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken = default)
    {
        if (!Enabled)
        {
            Logger.LogError("LedgerPubSub::StartAsync - exception on  attempting to start disabled PubSub component id := {0} instance id := {1}", ComponentId, InstanceId);
            // ComponentId and InstanceId fill the {0} and {1} in the message through the
            // exception's format constructor.
            throw new LedgerInvalidOperation("LedgerPubSub::StartAsync - Attempting to start disabled PubSub component id := {0} instance id := {1}", LedgerInvalidOperationCode.ComponentDisabled, ComponentId, InstanceId);
        }
        Logger.LogInformation("LedgerPubSub::StartAsync - Starting PubSub component id := {0} instance id := {1}", ComponentId, InstanceId);
        // Returns before the callback is assigned and without logging, so in this case nothing is
        // wired or started.
        if (Publisher is null || Subscriber is null)
        {
            return LedgerTaskStatus.Fail;
        }
        var topics = new List<LedgerTopic>();
        //point the subscriber to the work to do
        ((LedgerSubscriberBase)Subscriber).OnMessageReceived = ProcessMessageAsync;

        var taskResult = await Publisher.StartAsync(cancellationToken);
        // On a publisher failure the subscriber is never started, but the callback assigned above
        // stays in place.
        if (taskResult is LedgerTaskStatus.Fail)
        {
            Logger.LogError("LedgerPubSub::StartAsync - Failed to Start PubSub component id := {0} instance id := {1}", ComponentId, InstanceId);
            return LedgerTaskStatus.Fail;
        }
        //start the publisher before the subscriber to avoid a corner case when a subscriber responds to an initial message discovery
        taskResult = await Subscriber.StartAsync(cancellationToken);
        // A subscriber failure returns Fail without stopping the publisher, which has already
        // started.
        if (taskResult is LedgerTaskStatus.Fail)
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
            Logger.LogError("LedgerSubProv::StopAsync - exception on  attempting to stop disabled PubSub component id := {0} instance id := {1}", ComponentId, InstanceId);
            throw new LedgerInvalidOperation("LedgerPubSub::StopAsync - Attempting to stop disabled PubSub component id := {0} instance id := {1}", LedgerInvalidOperationCode.ComponentDisabled, ComponentId, InstanceId);
        }
        Logger.LogInformation("LedgerPubSub::StopAsync - Stopping PubSub component id := {0} instance id := {1}", ComponentId, InstanceId);
        if (Publisher is null || Subscriber is null)
        {
            Logger.LogError("LedgerPubSub::StopAsync - Failed to stop PubSub, NULL publisher component id := {0} instance id := {1}", ComponentId, InstanceId);
            return LedgerTaskStatus.Fail;
        }
        if (Subscriber is null)
        {
            Logger.LogError("LedgerPubSub::StopAsync - Failed to stop PubSub, NULL subscriber component id := {0} instance id := {1}", ComponentId, InstanceId);
            return LedgerTaskStatus.Fail;
        }
        // The subscriber stops before the publisher, the reverse of the start order; both stops
        // run even if the first reports Fail, and Success needs both to succeed.
        var subTaskResult = await Subscriber.StopAsync(cancellationToken);
        var taskResult = await Publisher.StopAsync(cancellationToken);
        if (subTaskResult is LedgerTaskStatus.Success && taskResult is LedgerTaskStatus.Success)
        {
            Logger.LogInformation("LedgerPubSub::StopAsync - Stopped PubSub component id := {0} instance id := {1}", ComponentId, InstanceId);
            return LedgerTaskStatus.Success;
        }
        Logger.LogError("LedgerPubSub::StopAsync - Failed to stop PubSub component id := {0} instance id := {1}", ComponentId, InstanceId);
        return LedgerTaskStatus.Fail;
    }

    /// <summary>
    /// Returns the real publish outcome only when the publisher's reliability is Wait and the
    /// subscriber's is AckOnSuccess; in that case a Fail from PublishAsync yields false. With any
    /// other pair of settings it returns true at once, before publishing finishes. A null
    /// message.Entity throws in the debug log call before any publish.
    /// </summary>
    private async Task<bool> ProcessMessageAsync(LedgerMessage message, CancellationToken ct = default)
    {
        Logger.LogDebug("LedgerPubSub::ProcessMessasgeAsync - message id := {0} ledger id := {1}", message.MessageId, message.Entity.LedgerId);
        if (Publisher.LedgerPublisherReliability is LedgerPublisherReliability.Wait && Subscriber.LedgerSubscriberReliability is LedgerSubscriberReliability.AckOnSuccess)
        {
            var result = await Publisher.PublishAsync(message);
            return result is LedgerTaskStatus.Success;
        }
        else
        {
            //Fire and forget
            _ = Task.Run(() =>
            {
                return Publisher.PublishAsync(message);
            });
            return true;
        }
    }
}
