/*
 * Registers telemetry services in a dependency injection container from the "TelemetrySettings"
 * configuration section, and adds request middleware to an ASP.NET Core pipeline. When the section
 * is absent or Enabled is false, AddTelemetry and AddWorkerServiceTelemetry both register only
 * NullTelemetryProvider as ITelemetryProvider and return. Otherwise they register the bound
 * TelemetrySettings as a singleton, start Application Insights with the settings' key, and
 * register AppInsightsProvider and an initializer. AddTelemetry also adds a server channel, a
 * processor chain and optional file diagnostics. UseTelemetry depends on one of the Add methods,
 * because the middleware takes ITelemetryProvider from the container on each request.
 */
using System;
using System.Linq;
using Castle.DynamicProxy;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.AspNetCore;
using Microsoft.ApplicationInsights.AspNetCore.Extensions;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.Implementation;
using Microsoft.ApplicationInsights.Extensibility.Implementation.Tracing;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Platform.Telemetry.Abstractions;

namespace UiPath.Platform.Telemetry.AppInsights
{
    public static class AppInsightsExtensions
    {
        /// <summary>
        /// Each processor factory wraps the next processor in the chain, and the factories are
        /// added in array order after the type filter.
        /// </summary>
        public static IServiceCollection AddTelemetry(this IServiceCollection services, Microsoft.Extensions.Configuration.IConfiguration configuration, params ITelemetryProcessorFactory[] processorFactories)
        {
            // Get returns null when the section has no values, and the next check treats that as
            // disabled.
            var telemetrySettings = configuration.GetSection("TelemetrySettings")?.Get<TelemetrySettings>();

            if (telemetrySettings is null || !telemetrySettings.Enabled)
            {
                services.AddSingleton<ITelemetryProvider, NullTelemetryProvider>();
                return services;
            }

            // Capacities below the floors are raised. A configured buffer of 1048576 bytes becomes
            // 5 * 1024 * 1024 = 5242880, and a sender capacity of 3 becomes 10; larger values pass
            // through unchanged.
            services.AddSingleton(typeof(Microsoft.ApplicationInsights.Channel.ITelemetryChannel),
                new Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel.ServerTelemetryChannel()
            {
                MaxTransmissionSenderCapacity = Math.Max(telemetrySettings.MaxTransmissionSenderCapacity, 10),
                MaxTransmissionBufferCapacity = Math.Max(telemetrySettings.MaxTransmissionBufferCapacity, 5 * 1024 * 1024),
            });

            services.AddSingleton(telemetrySettings);

            // The library's own adaptive sampling is turned off here, and sampling is added to the
            // processor chain below only when the settings ask for it.
            var applicationInsightsOptions = new Microsoft.ApplicationInsights.AspNetCore.Extensions.ApplicationInsightsServiceOptions()
            {
                InstrumentationKey = telemetrySettings.Key,
                EnableAdaptiveSampling = false
            };
            services.AddApplicationInsightsTelemetry(applicationInsightsOptions);

            // Both are singletons shared by all requests. The provider keeps its current operation
            // in a static AsyncLocal, not in the instance.
            services.AddSingleton<ITelemetryInitializer, AppinsightsTelemetryInitializer>();
            services.AddSingleton<ITelemetryProvider, AppInsightsProvider>();

            services.Configure<TelemetryConfiguration>(config =>
            {
                // Processors run in the order they are added: the type filter first, then the
                // factories in array order, then adaptive sampling. Sampling therefore sees only
                // items that passed the filter and every factory.
                var chainBuilder = config.DefaultTelemetrySink.TelemetryProcessorChainBuilder;

                chainBuilder.Use((next) => new TypeFilterTelemetryProcessor(next, telemetrySettings.FilteredTypes));

                foreach (var factory in processorFactories)
                {
                    chainBuilder.Use(next => factory.Create(next));
                }

                if (telemetrySettings.EnableAdaptiveSampling)
                {
                    chainBuilder.UseAdaptiveSampling(telemetrySettings.AdaptiveSamplingExcludedTypes);
                }

                // Build links the processors added above into the default sink's chain.
                chainBuilder.Build();
            });

            // File diagnostics are added only when both the log path and the file name are
            // non-empty. A missing FileDiagnosticsSettings counts as empty through the
            // null-conditional.
            if (!string.IsNullOrEmpty(telemetrySettings.FileDiagnosticsSettings?.LogFilePath))
            {
                if (!string.IsNullOrEmpty(telemetrySettings.FileDiagnosticsSettings?.LogFileName))
                {
                    services.AddSingleton<ITelemetryModule, FileDiagnosticsTelemetryModule>();
                    services.ConfigureTelemetryModule<FileDiagnosticsTelemetryModule>((FileDiagnosticsTelemetryModule module, Microsoft.ApplicationInsights.AspNetCore.Extensions.ApplicationInsightsServiceOptions webOptions) =>
                    {
                        module.LogFilePath = telemetrySettings.FileDiagnosticsSettings?.LogFilePath;
                        module.LogFileName = telemetrySettings.FileDiagnosticsSettings?.LogFileName;
                        // Verbose is the lowest event level, so the module writes diagnostics of
                        // every level.
                        module.Severity = nameof(System.Diagnostics.Tracing.EventLevel.Verbose);
                    });
                }
            }

            return services;
        }

        public static IServiceCollection AddWorkerServiceTelemetry(this IServiceCollection services, Microsoft.Extensions.Configuration.IConfiguration Configuration)
        {
            var telemetrySettings = Configuration.GetSection("TelemetrySettings")?.Get<TelemetrySettings>();

            if (telemetrySettings is null || !telemetrySettings.Enabled)
            {
                services.AddSingleton<ITelemetryProvider, NullTelemetryProvider>();
                return services;
            }

            services.AddSingleton(telemetrySettings);
            var applicationInsightsOptions = new Microsoft.ApplicationInsights.WorkerService.ApplicationInsightsServiceOptions()
            {
                InstrumentationKey = telemetrySettings.Key,
                EnableAdaptiveSampling = false
            };
            services.AddApplicationInsightsTelemetryWorkerService(applicationInsightsOptions);

            services.AddSingleton<ITelemetryInitializer, AppinsightsWorkerServiceTelemetryInitializer>();
            services.AddSingleton<ITelemetryProvider, AppInsightsProvider>();

            return services;
        }

        /// <summary>
        /// Components added after this point run inside the middleware's exception tracking;
        /// components added earlier do not.
        /// </summary>
        public static IApplicationBuilder UseTelemetry(this IApplicationBuilder app)
        {
            app.UseMiddleware<AppInsightsMiddleware>();
            return app;
        }

        /// <summary>
        /// The contextProvider goes to the middleware's two-argument constructor and is called once
        /// per request, after the rest of the pipeline has finished.
        /// </summary>
        public static IApplicationBuilder UseTelemetry(this IApplicationBuilder app, Func<IServiceProvider, ITelemetryContext> contextProvider)
        {
            app.UseMiddleware<AppInsightsMiddleware>(contextProvider);
            return app;
        }

        public static void ConfigureProvider(this IApplicationBuilder appBuilder)
        {
        }
    }
}
