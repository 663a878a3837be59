/*
 * Adds New Relic to the web app in two steps. AddNewRelicTelemetry sets up the agent and registers
 * NewRelicProvider as the singleton ITelemetryProvider. UseNewRelicTelemetry adds
 * NewRelicMiddleware to the request pipeline and passes it a factory that turns an
 * IServiceProvider into an ITelemetryContext.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using NewRelic.Api.Agent;
using System;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.Platform.Telemetry.NewRelic;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.NewRelic
{
    internal static class NewRelicSetup
    {
        internal static IServiceCollection AddNewRelicTelemetry(
            this IServiceCollection services,
            TmhTelemetryConfiguration telemetrySettings)
        {
            // If the application name is null or empty, the agent is started with StartAgent
            // instead of being given a name.
            if (!string.IsNullOrEmpty(telemetrySettings.ApplicationName))
            {
                global::NewRelic.Api.Agent.NewRelic.SetApplicationName(telemetrySettings.ApplicationName);
            }
            else
            {
                global::NewRelic.Api.Agent.NewRelic.StartAgent();
            }

            services.AddSingleton<ITelemetryProvider, NewRelicProvider>();

            return services;
        }

        internal static IApplicationBuilder UseNewRelicTelemetry(this IApplicationBuilder app, Func<IServiceProvider, ITelemetryContext> contextProvider)
        {
            app.UseMiddleware<NewRelicMiddleware>(contextProvider);
            return app;
        }
    }
}
