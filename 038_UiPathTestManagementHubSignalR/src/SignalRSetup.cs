/*
 * Wires SignalR into DI and the request pipeline, gated by the SignalR feature flag.
 * AddSignalRServices must run during service registration and UseSignalR while the pipeline is
 * built. Each method reads the flag on its own. The event handler is always registered, so callers
 * can depend on it whether or not SignalR is enabled.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.SignalR.Dispatchers;
using UiPath.TestManagementHub.SignalR.EventHandlers;
using UiPath.TestManagementHub.SignalR.Hubs;

namespace UiPath.TestManagementHub.SignalR;

[ExcludeFromCodeCoverage]
public static class SignalRSetup
{
    public static void AddSignalRServices(this IServiceCollection services)
    {
        // Registered before the flag check, so injecting ISignalREventHandler works even when
        // SignalR is disabled.
        services.AddTransient<ISignalREventHandler, SignalREventHandler>();

        // Builds a temporary provider from the registrations so far to read the flag and the
        // configuration. Services registered after this call are not visible to it.
        var serviceProvider = services.BuildServiceProvider();
        var featureFlagService = serviceProvider.GetRequiredService<IFeatureFlagService>();

        var isSignalRServicesEnabled = featureFlagService.IsEnabled(Feature.SignalR);

        if (!isSignalRServicesEnabled)
        {
            return;
        }
        // AddSignalR runs only when the flag is on. Without it, the hub context the dispatcher
        // needs is never added.
        var signalRBuilder = services.AddSignalR();
        var signalRConfiguration = serviceProvider.GetRequiredService<IOptions<SignalRConfiguration>>().Value;
        if (signalRConfiguration.AzureSignalREnabled)
        {
            // When this branch is taken, clients are served through the Azure SignalR service
            // instead of this process.
            signalRBuilder.AddAzureSignalR(options =>
            {
                options.ConnectionString = signalRConfiguration.AzureSignalRConnectionString;
                // Preferred sticky mode asks the service to keep a client's traffic on the server
                // it first reached.
                options.ServerStickyMode = Microsoft.Azure.SignalR.ServerStickyMode.Preferred;
                options.InitialHubServerConnectionCount = signalRConfiguration.AzureSignalRConnectionCount;
            });
        }

        // Registered only when enabled, which is why the handler checks the flag before resolving
        // it.
        services.AddTransient<ISignalREventDispatcher, SignalREventDispatcher>();
    }

    public static void UseSignalR(this IApplicationBuilder builder, IServiceProvider serviceProvider)
    {
        var featureFlagService = serviceProvider.GetRequiredService<IFeatureFlagService>();
        var isSignalRServicesEnabled = featureFlagService.IsEnabled(Feature.SignalR);

        if (!isSignalRServicesEnabled)
        {
            return;
        }

        // Default hub options leave the transports at their defaults.
        var configureHub = (HttpConnectionDispatcherOptions _) => { };

        var signalRConfiguration = serviceProvider.GetRequiredService<IOptions<SignalRConfiguration>>().Value;
        // The WebSockets-only restriction applies only when hosting locally with SkipNegotiation,
        // because a client that skips negotiation can connect over WebSockets alone.
        if (!signalRConfiguration.AzureSignalREnabled && signalRConfiguration.SkipNegotiation)
        {
            configureHub = (options) => options.Transports = Microsoft.AspNetCore.Http.Connections.HttpTransportType.WebSockets;
        }

        builder.UseEndpoints(endpoints =>
        {
            // Browsers connect at the route in SignalRConstants.HubEndpoints.Browser, which must
            // match the client's URL.
            endpoints.MapHub<SignalRHub>(SignalRConstants.HubEndpoints.Browser, configureHub);
        });
    }
}
