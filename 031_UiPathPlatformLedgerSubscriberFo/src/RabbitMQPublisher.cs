/*
 * Publishes batches of ledger messages to a RabbitMQ consistent-hash exchange over one long-lived
 * connection. Start opens the connection and must run before any send. Each send opens a new
 * channel, declares the exchange and its partition queues, publishes the batch in one call and,
 * when confirms are on, waits for the broker's acknowledgement. Failed sends are retried through a
 * Polly policy; if they still fail, the result is an empty id list rather than an exception. Stop
 * closes the connection and Dispose releases it.
 */
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Retry;
using RabbitMQ.Client;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.SubscriberForwarders.Core;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.RabbitMQ;

public sealed class RabbitMQPublisher : IRabbitMQPublisher
{
    /// <summary>
    /// With a consistent-hash exchange, the message routing key is hashed to pick a queue and each
    /// binding key is read as that queue's weight, which is why bindings use QUEUE_WEIGHT.
    /// </summary>
    private const string CONSISTENT_HASH_EXCHANGE_TYPE = "x-consistent-hash";
    private const string SINGLE_ACTIVE_CONSUMER = "x-single-active-consumer";
    private const string OVERFLOW = "x-overflow";
    private const string OVERFLOW_REJECT = "reject-publish";
    private const string QUEUE_TYPE = "x-queue-type";
    private const string QUEUE_WEIGHT = "1";
    private const string CONTENT_TYPE = "application/json";

    private readonly RabbitMQOptions _rabbitMQOptions;
    private readonly ILogger _logger;
    private readonly RetryPolicy _retryPolicy;
    private readonly ILedgerMessageSerializer _ledgerMessageSerializer;

    /// <summary>
    /// Null until Start succeeds; CreateChannel refuses to run before then.
    /// </summary>
    private IConnection _connection;

    public RabbitMQPublisher(RabbitMQOptions rabbitMQHubOptions, ILogger logger, ILedgerMessageSerializer messageSerializer)
    {
        _rabbitMQOptions = rabbitMQHubOptions;
        _logger = logger;
        _ledgerMessageSerializer = messageSerializer;

        // Retries happen only when publisher confirms are on: waits of 50 ms, 1 s and 5 s give
        // four attempts in all, and without confirms the empty schedule means a single attempt.
        var retries =  _rabbitMQOptions.ConfirmOnPublish
                ? new[]
                {
                    TimeSpan.FromMilliseconds(50),
                    TimeSpan.FromSeconds(1),
                    TimeSpan.FromSeconds(5)
                }
                : Array.Empty<TimeSpan>();
        _retryPolicy = Policy.Handle<Exception>()
            .WaitAndRetry(retries,
                (ex, _) =>
                {
                    _logger.LogWarning($"Failed to send RabbitMQ batch: {ex.Message}", ex);
                });
    }

    public List<long> SendMessages(IEnumerable<LedgerMessage> ledgerMessages, string partitionKey, CancellationToken cancellationToken = default)
    {
        // The outer channel is disposed when the method returns, after the finally block has
        // closed it if it is still open.
        using var channel = CreateChannel();
        try
        {
            _retryPolicy.Execute(c =>
            {
                // A failed confirm can leave the channel closed, so a later attempt publishes on a
                // new channel that lives only for that attempt.
                if (channel.IsClosed)
                {
                    using var retryChannel = CreateChannel();
                    TrySendBatch(ledgerMessages, partitionKey, retryChannel);
                    return;
                }
                TrySendBatch(ledgerMessages, partitionKey, channel);
            }, cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError("Failed to send RabbitMQ batch.", ex);
            // Once the last attempt has failed, no ids are returned, so the caller treats the
            // whole batch as unsent.
            return new List<long>(0);
        }
        finally
        {
            if (channel.IsOpen)
            {
                channel.Close();
            }
        }
        // On success the LedgerId of every input message is returned, in input order.
        return ledgerMessages.Select(x => x.Entity.LedgerId).ToList();
    }

    public void Start(CancellationToken cancellationToken)
    {
        var connectionFactory = new ConnectionFactory
        {
            HostName = _rabbitMQOptions.HostUrl,
            UserName = _rabbitMQOptions.UserName,
            Password = _rabbitMQOptions.Password,
            VirtualHost = _rabbitMQOptions.VirtualHost,
            ContinuationTimeout = _rabbitMQOptions.ContinuationTimeout,
            HandshakeContinuationTimeout = _rabbitMQOptions.HandshakeContinuationTimeout,
            SocketWriteTimeout = _rabbitMQOptions.SocketWriteTimeout,
            RequestedConnectionTimeout = _rabbitMQOptions.RequestedConnectionTimeout,
            SocketReadTimeout = _rabbitMQOptions.SocketReadTimeout,
            NetworkRecoveryInterval = _rabbitMQOptions.NetworkRecoveryInterval,
            RequestedHeartbeat = _rabbitMQOptions.RequestedHeartbeat,
            RequestedChannelMax = _rabbitMQOptions.RequestedChannelMax
        };

        // The exchange name is checked before connecting because every channel declares the
        // exchange from it.
        if (string.IsNullOrWhiteSpace(_rabbitMQOptions.ExchangeName))
        {
            _logger.LogError("Invalid setup missing RabbitMQ exchange name.");
            throw new ArgumentNullException("Invalid setup missing RabbitMQ exchange name.", nameof(_rabbitMQOptions.ExchangeName));
        }
        try
        {
            _connection = connectionFactory.CreateConnection();
        }
        catch (global::RabbitMQ.Client.Exceptions.BrokerUnreachableException ex)
        {
            _logger.LogError("Unable to connect to RabbitMQ.", ex);
            // Only unreachable-broker errors are wrapped; other connection failures propagate
            // unchanged.
            throw new ForwarderConnectionException("Unable to connect to RabbitMQ.", ex);
        }
    }

    /// <summary>
    /// Declares the exchange and queues again on every new channel; RabbitMQ accepts a
    /// redeclaration only when its arguments match the existing one, so these options must stay
    /// stable between runs.
    /// </summary>
    private IModel CreateChannel()
    {
        if (_connection == null)
        {
            _logger.LogError("RabbitMQ connection is not initialized. Call Start method on publisher first.");
            throw new ForwarderNotInitializedException("RabbitMQ connection is not initialized. Call Start method on publisher first.");
        }

        var channel = _connection
            .CreateModel();

        // The durable flag reuses PersistentQueue, so the exchange and the queues share one
        // durability setting.
        channel.ExchangeDeclare(_rabbitMQOptions.FullExchangeName(), CONSISTENT_HASH_EXCHANGE_TYPE, _rabbitMQOptions.PersistentQueue);

        if (_rabbitMQOptions.ConfirmOnPublish)
        {
            // Confirm mode must be on before publishing for WaitForConfirmsOrDie in TrySendBatch
            // to work.
            channel.ConfirmSelect();
        }

        // Each queue allows one active consumer at a time and rejects new publishes when full; the
        // queue type enum is lower-cased, giving classic or quorum.
        var queueArguments = new Dictionary<string, object>()
        {
            { SINGLE_ACTIVE_CONSUMER, true },
            { OVERFLOW, OVERFLOW_REJECT },
            { QUEUE_TYPE, _rabbitMQOptions.QueueType.ToString().ToLowerInvariant() }
        };

        // Example: with QueueName empty, ExchangeName orders and Version 1, the queues are
        // orders-v1-partition-0 through orders-v1-partition-3 for the default count of 4.
        var queueName = string.IsNullOrWhiteSpace(_rabbitMQOptions.QueueName) ? _rabbitMQOptions.FullExchangeName() : _rabbitMQOptions.QueueName;
        for (int i = 0; i < _rabbitMQOptions.QueuesCountForPartitioning; i++)
        {
            channel.QueueDeclare($"{queueName}-partition-{i}", _rabbitMQOptions.PersistentQueue, false, false, queueArguments);
            channel.QueueBind($"{queueName}-partition-{i}", _rabbitMQOptions.FullExchangeName(), QUEUE_WEIGHT, null);
        }

        return channel;
    }

    public void Stop(CancellationToken cancellationToken)
    {
        _connection?.Close();
    }

    public void Dispose()
    {
        _connection?.Dispose();
    }

    private void TrySendBatch(IEnumerable<LedgerMessage> ledgerMessages, string partitionKey, IModel channel)
    {
        if (channel == null)
        {
            throw new ArgumentNullException(nameof(channel));
        }

        // All messages go into one batch that is published together, so a retry republishes the
        // whole batch.
        var rabbitBatch = channel.CreateBasicPublishBatch();

        foreach (var ledgerMessage in ledgerMessages)
        {
            var publishProperties = channel.CreateBasicProperties();
            publishProperties.ContentType = CONTENT_TYPE;
            publishProperties.CorrelationId = ledgerMessage.Entity.CorrelationId.ToString();
            // Delivery mode 2 marks messages persistent and 1 marks them transient, following
            // PersistentQueue.
            publishProperties.DeliveryMode = (byte)(_rabbitMQOptions.PersistentQueue ? 2 : 1);

            // Every message in the batch uses the partition key as its routing key, so all of them
            // hash to the same queue; the mandatory flag is set.
            rabbitBatch.Add(_rabbitMQOptions.FullExchangeName(), partitionKey, true, publishProperties, _ledgerMessageSerializer.ToByteData(ledgerMessage));
        }

        rabbitBatch.Publish();

        if (_rabbitMQOptions.ConfirmOnPublish)
        {
            // Throws if any message is nacked or the wait times out, which hands control back to
            // the retry policy.
            channel.WaitForConfirmsOrDie();
        }
    }
}
