using System;
using System.Threading;
using System.Threading.Tasks;
using Azure.Messaging.EventHubs;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.EventHub;

/// <summary>
/// Used for batch sending the event data.
/// </summary>
public interface IEventDataBatchSender : IDisposable
{
    /// <summary>
    /// Gets the count of the events in the batch.
    /// </summary>
    public int Count { get; }

    /// <summary>
    /// Gets the size in bytes of the whole content of the batch.
    /// </summary>
    public long SizeInBytes { get; }

    /// <summary>
    /// Tries to add the event data item in batch.
    /// </summary>
    /// <param name="eventData">Event to add in the batch.</param>
    /// <returns>True if succeeded.</returns>
    bool TryAdd(EventData eventData);

    public string EventHubFullyQualifiedNamespace { get; }
    public Task<bool> SendAsync(CancellationToken token);
}
