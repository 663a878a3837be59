/*
 * Registers the Event Hubs pipeline: options bound from the EventHubOptions section, a singleton
 * client factory and event processor, and the hosted background service that wires them together
 * when the host starts.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.ResourceCatalogService.Application;
using UiPath.ResourceCatalogService.Core;

namespace UiPath.ResourceCatalogService.Protocols.EventHub;

public static class ServiceCollectionExtensions
{
    public static void AddEventHubProtocol(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<EventHubOptions>(configuration.GetSection(nameof(EventHubOptions)));
        services.AddSingleton<IEventProcessorClientFactory, EventProcessorClientFactory>();

        services.AddSingleton<IEventProcessor<Azure.Messaging.EventHubs.Processor.ProcessEventArgs>, EventHubProcessor>();

        services.AddHostedService<EventHubBackgroundService>();
    }
}
