using System;
using System.Threading;
using System.Threading.Tasks;
using Azure.Messaging.EventHubs.Producer;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.EventHub;

/// <summary>
/// The event hub forwarder client contract.
/// </summary>
public interface IEventHubForwarderClient : IAsyncDisposable
{

    /// <summary>
    /// Creates a batch sender
    /// </summary>
    ValueTask<IEventDataBatchSender> CreateBatchAsync(CreateBatchOptions options, bool throwExceptionOnSend, CancellationToken cancellationToken = default);
}
