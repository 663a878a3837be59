/*
 * Creates RabbitMQ publishers on demand and caches them by name, so every caller asking for the
 * same name gets the same instance. Each new publisher receives the named options set matching its
 * name, its own logger and the shared serializer.
 */
using Microsoft.Extensions.Logging;
using UiPath.Platform.Ledger.SubscriberForwarders.Core;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.RabbitMQ;

public class RabbitMQPublisherFactory : IRabbitMQPublisherFactory
{
    private readonly IOptionsMonitor<RabbitMQOptions> _rabbitMQOptions;
    private readonly ILoggerFactory _loggerFactory;
    private readonly ConcurrentDictionary<string, IRabbitMQPublisher> _publishers;
    private readonly ILedgerMessageSerializer _messageSerializer;

    public RabbitMQPublisherFactory(
        IOptionsMonitor<RabbitMQOptions> rabbitMQOptions,
        ILoggerFactory loggerFactory,
        ILedgerMessageSerializer ledgerMessageSerializer)
    {
        _rabbitMQOptions = rabbitMQOptions;
        _loggerFactory = loggerFactory;
        _publishers = new ConcurrentDictionary<string, IRabbitMQPublisher>();
        _messageSerializer = ledgerMessageSerializer;
    }

    public IRabbitMQPublisher Create(string publisherName)
    {
        // Null is rejected because it cannot be a dictionary key.
        if (publisherName == null)
        {
            throw new ArgumentNullException(nameof(publisherName));
        }

        var publisher = _publishers.TryGetValue(publisherName, out var foundPublisher)
                ? foundPublisher
                : new RabbitMQPublisher(
                    _rabbitMQOptions.Get(publisherName),
                    _loggerFactory.CreateLogger<RabbitMQPublisher>(),
                    _messageSerializer);
        
        // When two callers build a publisher for the same name at once, only the first stored
        // instance is kept and returned to both; the other one is never started.
        return _publishers.TryAdd(publisherName, publisher)
            ? publisher
            : _publishers[publisherName];
    }
}
