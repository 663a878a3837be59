/*
 * Opens an Event Hubs producer from one set of options, but only when the first batch is
 * requested, and hands out batch senders whose send goes through a fixed retry policy.
 * CreateBatchAsync builds the batch on the shared producer and binds TrySendAsync as the send
 * delegate. As a result, the retries, debug logging and the choice between throwing and returning
 * false all happen when the caller sends. DisposeAsync closes the producer only if it was ever
 * created.
 */
using Azure.Messaging.EventHubs.Producer;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.EventHub;

using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Retry;

public class EventHubForwarderClient : IEventHubForwarderClient
{
    private readonly ILogger _logger;
    private readonly Lazy<EventHubProducerClient> _lazyClient;
    private readonly AsyncRetryPolicy _retryPolicy;
    private readonly EventHubOptions _eventHubOptions;

    /// <summary>
    /// Initializes a new instance of the <see cref="EventHubForwarderClient"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="eventHubOptions">EventHub original options.</param>
    public EventHubForwarderClient(EventHubOptions eventHubOptions, ILogger logger)
    {
        _logger = logger;
        _eventHubOptions = eventHubOptions;

        // Checked up front so that a missing connection string fails at construction rather than
        // when the lazy producer is first used.
        if (string.IsNullOrWhiteSpace(_eventHubOptions.EventHubConnectionString))
        {
            throw new ArgumentException("EventHub connection string is not set");
        }

        this._lazyClient =  new Lazy<EventHubProducerClient>(() => new EventHubProducerClient(_eventHubOptions.EventHubConnectionString));
        
        // Any exception is retried up to three times, after waits of 50 ms, 1 s and 5 s. A send
        // that keeps failing therefore makes four attempts over about 6 seconds before the error
        // leaves the policy.
        this._retryPolicy = Policy.Handle<Exception>()
            .WaitAndRetryAsync(new[]
                                   {
                                       TimeSpan.FromMilliseconds(50), TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(5)
                                   }, 
                               onRetry: (ex, _) => _logger.LogWarning("Failed to send EventHub batch: " + ex.Message,ex));

    }

    public async ValueTask<IEventDataBatchSender> CreateBatchAsync(CreateBatchOptions options,bool throwExceptionOnSend, CancellationToken cancellationToken = default)
    {
        var client = _lazyClient.Value;

        return new EventDataBatchSender(await client.CreateBatchAsync(options, cancellationToken), async (batch, ct) =>
        {
          
            return await TrySendAsync(client, batch, throwExceptionOnSend, cancellationToken);
        }, client.FullyQualifiedNamespace);
    }
    /// <inheritdoc />
    public ValueTask DisposeAsync()
    {
        // Reading Value here would create a producer just to dispose it, so IsValueCreated is
        // checked first.
        if (this._lazyClient.IsValueCreated)
        {
            return this._lazyClient.Value.DisposeAsync();
        }

        return new ValueTask();
    }
    private async Task<bool> TrySendAsync(EventHubProducerClient client, EventDataBatch batch, bool throwExceptionOnSend, CancellationToken cancellationToken = default)
    {
        try
        {
            await this._retryPolicy.ExecuteAsync(c => client.SendAsync(batch, c), cancellationToken);

            if (_logger.IsEnabled(LogLevel.Debug))
            {
                _logger.LogDebug($"Batch sent to:[{client.FullyQualifiedNamespace}] size (bytes): {batch.SizeInBytes} count: {batch.Count}");
            }
        }
        catch (Exception e)
        {
            _logger.LogError("Failed to send EventHub batch.", e);
            // With throwExceptionOnSend false, a send that failed after all retries is reported to
            // the caller only as a false result from SendAsync.
            if (throwExceptionOnSend)
            {
                throw;
            }
            else
            {
                return false;
            }
        }

        return true;
    }


}
