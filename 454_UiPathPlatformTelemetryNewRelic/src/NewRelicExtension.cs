/*
 * Registers an ITelemetryProvider from the TelemetrySettings configuration section and adds
 * NewRelicMiddleware to the request pipeline. A missing or disabled section selects
 * NullTelemetryProvider. An enabled one starts the New Relic agent and selects NewRelicProvider.
 * AddTelemetry has to run first, because the middleware resolves ITelemetryProvider from DI on
 * every request.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using NewRelic.Api.Agent;
using UiPath.Platform.Telemetry.Abstractions;

namespace UiPath.Platform.Telemetry.NewRelic;

public static class NewRelicExtension
{
    public static IServiceCollection AddTelemetry(this IServiceCollection services, IConfiguration Configuration)
    {
        // Get returns null when the section is absent, and the check below treats that like
        // Enabled being false.
        var telemetrySettings = Configuration.GetSection("TelemetrySettings")?.Get<TelemetrySettings>();

        if (telemetrySettings is null || !telemetrySettings.Enabled)
        {
            services.AddSingleton<ITelemetryProvider, NullTelemetryProvider>();

            return services;
        }

        // A non-empty ApplicationName is applied through SetApplicationName. Otherwise the agent
        // is started with StartAgent and no name is set here.
        if (!string.IsNullOrEmpty(telemetrySettings.ApplicationName))
            global::NewRelic.Api.Agent.NewRelic.SetApplicationName(telemetrySettings.ApplicationName, null, null);
        else
            global::NewRelic.Api.Agent.NewRelic.StartAgent();

        services.AddSingleton<ITelemetryProvider, NewRelicProvider>();
        return services;
    }

    public static IApplicationBuilder UseTelemetry(this IApplicationBuilder app)
    {
        app.UseMiddleware<NewRelicMiddleware>();
        return app;
    }

    public static IApplicationBuilder UseTelemetry(this IApplicationBuilder app, Func<IServiceProvider, ITelemetryContext> contextProvider)
    {
        // The factory is passed as an extra constructor argument, which selects the two-parameter
        // NewRelicMiddleware constructor.
        app.UseMiddleware<NewRelicMiddleware>(contextProvider);
        return app;
    }

    public static void ConfigureProvider(this IApplicationBuilder appBuilder)
    {
    }
}
