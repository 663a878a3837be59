using System.Threading;
using System.Threading.Tasks;
using CloudNative.CloudEvents;

namespace UiPath.ResourceCatalogService.MessageBus.Forwarder
{
    /// <summary>
    /// Creates the publisher of one message bus topic; the forwarder also names the token scope and the
    /// HTTP client of a gateway, which the program's publisher over Event Hubs does not need.
    /// </summary>
    public interface IMessageBusPublisherFactory
    {
        IMessageBusPublisher Create(string topic, string scope, string httpClientName);
    }

    /// <summary>
    /// Publishes events to one topic of the message bus; a failed publish throws.
    /// </summary>
    public interface IMessageBusPublisher
    {
        Task PublishAsync(CloudEvent cloudEvent, TenantInfo tenantInfo, CancellationToken cancellationToken);
    }
}
