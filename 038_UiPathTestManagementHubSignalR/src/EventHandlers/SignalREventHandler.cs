/*
 * Entry point for producers that want to publish an event. The SignalR feature flag is read on
 * every call. When the flag is on, the handler resolves a dispatcher from a new DI scope and
 * returns its task. When it is off, the event is dropped.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.SignalR.Abstractions.SignalREvents;
using UiPath.TestManagementHub.SignalR.Dispatchers;

namespace UiPath.TestManagementHub.SignalR.EventHandlers;
public class SignalREventHandler : ISignalREventHandler
{
    private readonly IFeatureFlagService _featureFlagService;
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public SignalREventHandler(IServiceScopeFactory serviceScopeFactory, IFeatureFlagService featureFlagService
    )
    {
        _serviceScopeFactory = serviceScopeFactory;
        _featureFlagService = featureFlagService;
    }
    public Task NotifyConsumersAsync(SignalREventBase updateEvent)
    {
        var isSignalRServicesEnabled = _featureFlagService.IsEnabled(Feature.SignalR);

        if (isSignalRServicesEnabled)
        {
            using var serviceScope = _serviceScopeFactory.CreateScope();
            // GetRequiredService throws if no dispatcher is registered. Setup registers one only
            // when the flag was on at startup, so turning the flag on later without a restart
            // fails here.
            var signalREventDispatcher = serviceScope.ServiceProvider.GetRequiredService<ISignalREventDispatcher>();
            return signalREventDispatcher.DispatchAsync(updateEvent);
        }

        // With the flag off the event is dropped without any log, and the caller still gets a
        // completed task.
        return Task.CompletedTask;
    }
}
