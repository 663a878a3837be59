/*
 * Wraps one EventDataBatch together with a send delegate and the target namespace. Callers fill
 * the batch through TryAdd and then send it through SendAsync without holding the producer client
 * themselves. Count and SizeInBytes are read straight from the wrapped batch.
 */
using Azure.Messaging.EventHubs;
using Azure.Messaging.EventHubs.Producer;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.EventHub;

using System;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// EventDataBatchSender is wrapper around EventDataBatch to ease dependency injection injection and testability
/// </summary>
internal sealed class EventDataBatchSender : IEventDataBatchSender, IDisposable
{
    private readonly EventDataBatch _eventDataBatch;
    /// <summary>
    /// Supplied by whoever creates the wrapper and handed the wrapped batch on each SendAsync call;
    /// its bool result is passed back unchanged.
    /// </summary>
    private readonly Func<EventDataBatch, CancellationToken, Task<bool>> _sender;

    public EventDataBatchSender(EventDataBatch eventDataBatch, Func<EventDataBatch, CancellationToken, Task<bool>> sender, string eventHubFullyQualifiedNamespace)
    {
        _eventDataBatch = eventDataBatch;
        _sender = sender;
        EventHubFullyQualifiedNamespace = eventHubFullyQualifiedNamespace;
    }

    public int Count => _eventDataBatch.Count;
    public long SizeInBytes => _eventDataBatch.SizeInBytes;

    public void Dispose()
    {
        _eventDataBatch.Dispose();
    }

    public bool TryAdd(EventData eventData)
    {
        return _eventDataBatch.TryAdd(eventData);
    }

    public string EventHubFullyQualifiedNamespace { get; }
    public async Task<bool> SendAsync(CancellationToken token)
    {
        return await this._sender(_eventDataBatch, token);
    }
}
