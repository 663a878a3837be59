using System;
using System.Threading;
using System.Threading.Tasks;
using Azure.Messaging.EventHubs;
using Azure.Messaging.EventHubs.Producer;
using CloudNative.CloudEvents;
using CloudNative.CloudEvents.NewtonsoftJson;
using Microsoft.Extensions.Configuration;

namespace UiPath.ResourceCatalogService.MessageBus.Forwarder
{
    /// <summary>
    /// The message bus over Event Hubs: a topic is an event hub of the namespace that the setting
    /// "MessageBus:ConnectionString" names, reached at the first publish. An event goes as a structured JSON
    /// CloudEvent, partitioned by its tenant, with the account and tenant keys as properties.
    /// </summary>
    public sealed class EventHubMessageBusPublisherFactory : IMessageBusPublisherFactory
    {
        private readonly string _connectionString;

        public EventHubMessageBusPublisherFactory(IConfiguration configuration)
        {
            _connectionString = configuration["MessageBus:ConnectionString"];
        }

        public IMessageBusPublisher Create(string topic, string scope, string httpClientName) => new Publisher(_connectionString, topic);

        private sealed class Publisher : IMessageBusPublisher
        {
            private static readonly JsonEventFormatter Formatter = new JsonEventFormatter();

            private readonly Lazy<EventHubProducerClient> _client;

            public Publisher(string connectionString, string topic)
            {
                _client = new Lazy<EventHubProducerClient>(() => new EventHubProducerClient(connectionString, topic));
            }

            public Task PublishAsync(CloudEvent cloudEvent, TenantInfo tenantInfo, CancellationToken cancellationToken)
            {
                var eventData = new EventData(Formatter.EncodeStructuredModeMessage(cloudEvent, out var contentType)) { ContentType = contentType.ToString() };
                eventData.Properties[nameof(TenantInfo.AccountKey)] = tenantInfo.AccountKey;
                eventData.Properties[nameof(TenantInfo.TenantKey)] = tenantInfo.TenantKey;

                return _client.Value.SendAsync(new[] { eventData }, new SendEventOptions { PartitionKey = tenantInfo.TenantKey }, cancellationToken);
            }
        }
    }
}
