/*
 * Registers Application Insights telemetry in the service container and builds the chain of
 * processors that every telemetry item passes through before it is sent. AddAppInsightsTelemetry
 * registers the scoped context, two initializers, the provider, background-task instrumentation
 * and a server channel whose capacities have lower limits. It also tunes the dependency and
 * event-counter modules and then calls AddApplicationInsightsTelemetry with explicit options. The
 * same processor chain is built twice: once on the options-resolved TelemetryConfiguration, and
 * once on TelemetryConfiguration.Active when the filters do not already seem to be there.
 * UseAppInsightsTelemetry is the later pipeline step that adds the middleware, which resolves the
 * per-request context through the delegate it is given.
 */
using System;
using System.Linq;
using Microsoft.ApplicationInsights.AspNetCore;
using Microsoft.ApplicationInsights.AspNetCore.Extensions;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DependencyCollector;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.Implementation;
using Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Platform.Telemetry;
using UiPath.Platform.Telemetry.AppInsights;
using UiPath.Platform.Telemetry.AspNetCore;
using UiPath.Platform.Telemetry.AspNetCore.DynamicFilters.Options;
using UiPath.Platform.Telemetry.AspNetCore.DynamicFilters.Processors;
using UiPath.Platform.Telemetry.AspNetCore.Options;
using UiPath.Platform.Telemetry.AspNetCore.Processors;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.WebAPI.Telemetry.AppInsights.BackgroundTasks;
using UiPath.TestManagementHub.WebAPI.Telemetry.AppInsights.Initializers;
using UiPath.TestManagementHub.WebAPI.Telemetry.AppInsights.TelemetryProcessors;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.Interfaces;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.AppInsights
{
    internal static class AppInsightsSetup
    {
        public static IServiceCollection AddAppInsightsTelemetry(this IServiceCollection services, TmhTelemetryConfiguration telemetrySettings, TelemetrySettings baseTelemetrySettings)
        {
            // The channel is built once, here, and registered as a ready instance. Math.Max gives
            // each capacity a lower limit: a configured sender capacity of 3 becomes 10, and any
            // buffer capacity below 5242880 is raised to it. Larger configured values are kept.
            services
                .AddScoped<ITelemetryContext, AppInsightsTelemetryContext>()
                .AddSingleton(baseTelemetrySettings)
                .AddSingleton<IBackgroundTaskHandlerFactory, InstrumentedBackgroundTaskHandlerFactory>()
                .AddSingleton<ITelemetryInitializer, BackgroundTelemetryInitializer>()
                .AddSingleton<ITelemetryInitializer, AppInsightsTelemetryInitializer>()
                .AddSingleton<ITelemetryProvider, AppInsightsProvider>()
                .AddSingleton<ITelemetryChannel>(new ServerTelemetryChannel
                {
                    MaxTransmissionSenderCapacity = Math.Max(telemetrySettings.MaxTransmissionSenderCapacity, 10),
                    MaxTransmissionBufferCapacity = Math.Max(telemetrySettings.MaxTransmissionBufferCapacity, 5242880)
                })
                .ConfigureTelemetryModule<DependencyTrackingTelemetryModule>((module, opt) =>
                {
                    // SQL command text is collected only when this setting is on.
                    module.EnableSqlCommandTextInstrumentation = telemetrySettings.EnableSqlCommandTextInstrumentation;
                })
                .ConfigureTelemetryModule<Microsoft.ApplicationInsights.Extensibility.EventCounterCollector.EventCounterCollectionModule>((module, o) =>
                {
                    // The module's default counters are removed, so only the configured ones are
                    // collected. With an empty PerfCounters list, no counters are collected.
                    module.Counters.Clear();
                    module.UseEventSourceNameAsMetricsNamespace = true;

                    if (telemetrySettings.PerfCounters.Any())
                    {
                        // Each configured entry becomes one collection request built from its
                        // source name and counter name.
                        telemetrySettings.PerfCounters.ForEach(perfCounter => module.Counters.Add(new Microsoft.ApplicationInsights.Extensibility.EventCounterCollector.EventCounterCollectionRequest(perfCounter.SourceName, perfCounter.CounterName)));
                    }
                })
                .Configure<TelemetryConfiguration>(config =>
                {
                    // This callback runs when the options-based TelemetryConfiguration is
                    // resolved, not during registration.
                    var builder = config.DefaultTelemetrySink.TelemetryProcessorChainBuilder;
                    AddTelemetryProcessorsToChainBuilder(builder, telemetrySettings);
                });

            // Two matching processors are taken to mean the chain was already added to Active. If
            // only one of those two filter flags is enabled, the count can never reach two, so the
            // chain is added to Active again on every call.
            var activeTelemetryProcessors = TelemetryConfiguration.Active?.DefaultTelemetrySink?.TelemetryProcessors;
            if (activeTelemetryProcessors is null || activeTelemetryProcessors.Where(x => x.GetType().Equals(typeof(RequestFilterProcessor)) || x.GetType().Equals(typeof(SqlDependencyFilterProcessor))).Count() < 2)
            {
                var builder = TelemetryConfiguration.Active?.DefaultTelemetrySink?.TelemetryProcessorChainBuilder;
                // If Active or its default sink is null, nothing is added here.
                if (builder is not null)
                {
                    AddTelemetryProcessorsToChainBuilder(builder, telemetrySettings);
                }
            }

            // Adaptive sampling is switched off in the service options because sampling is added,
            // when enabled, as the last link of the processor chain.
            var applicationInsightsServiceOptions = new ApplicationInsightsServiceOptions
            {
                InstrumentationKey = telemetrySettings.Key,
                EnableAdaptiveSampling = false,
                EnableDebugLogger = false,
                EnableQuickPulseMetricStream = telemetrySettings.EnableQuickPulseMetricStream,
                EnablePerformanceCounterCollectionModule = telemetrySettings.EnablePerformanceCounterCollectionModule,
                EnableDiagnosticsTelemetryModule = true,
                EnableHeartbeat = true,
                EnableAppServicesHeartbeatTelemetryModule = true,
                EnableAzureInstanceMetadataTelemetryModule = true,
                AddAutoCollectedMetricExtractor = telemetrySettings.AddAutoCollectedMetricExtractor,
                EnableDependencyTrackingTelemetryModule = telemetrySettings.EnableDependencyTrackingTelemetryModule,
                EnableEventCounterCollectionModule = telemetrySettings.EnableEventCounterCollectionModule
            };

            services.AddApplicationInsightsTelemetry(applicationInsightsServiceOptions);

            return services;
        }

        /// <summary>
        /// The order of the Use calls sets the order of the chain. Each processor either drops an
        /// item or passes it to the next one, so PII masking sees only items that earlier filters
        /// kept, and sampling sees only what remains after masking. Build must come last to commit
        /// the chain.
        /// </summary>
        private static void AddTelemetryProcessorsToChainBuilder(TelemetryProcessorChainBuilder builder, TmhTelemetryConfiguration telemetrySettings)
        {
            // The type filter is added only when FilteredTypes has text.
            if (!string.IsNullOrEmpty(telemetrySettings.FilteredTypes))
            {
                var options = Options.Create(new TypeFilterOptions() { Enabled = true, FilteredTypes = telemetrySettings.FilteredTypes });
                builder.Use(next => new TypeFilterProcessor(next, options));
            }

            if (telemetrySettings?.ProcessorSettings is not null)
            {
                // AppInsightsProcessors is tested as a set of flags, so each flag adds its own
                // processor independently of the others.
                if (telemetrySettings.ProcessorSettings.AppInsightsProcessors.HasFlag(AppInsightsProcessors.RequestFilter))
                {
                    // The excluded URIs are copied into a list when the chain is built.
                    var requestFilterOptions = Options.Create(new RequestFilterOptions
                    {
                        Enabled = true,
                        DurationThresholdMSecs = telemetrySettings.ProcessorSettings.RequestDurationMSecs,
                        UrisToExclude = telemetrySettings.ProcessorSettings.ExcludedRequestUris.ToList()
                    });

                    builder.Use(next => new RequestFilterProcessor(next, requestFilterOptions));
                }

                if (telemetrySettings.ProcessorSettings.AppInsightsProcessors.HasFlag(AppInsightsProcessors.TmhRequestFilter))
                {
                    // Every field of the configuration is set from the settings here, so the
                    // defaults in that class do not apply on this path.
                    builder.Use(next => new TmhRequestTelemetryProcessor(next,
                        new TmhRequestTelemetryConfiguration
                        {
                            BlockRequestsWithoutResponseCode = telemetrySettings.ProcessorSettings.BlockRequestsWithoutResponseCode,
                            ExcludedRequestTypes = telemetrySettings.ProcessorSettings.ExcludedRequestTypes,
                            BlockMarkupFileRequests = telemetrySettings.ProcessorSettings.BlockMarkupFileRequests,
                            MarkupFileExtensions = telemetrySettings.ProcessorSettings.MarkupFileExtensions,
                            AddRequestSeverityIfMissing = telemetrySettings.ProcessorSettings.AddRequestSeverityIfMissing,
                            DefaultRequestSeverity = telemetrySettings.ProcessorSettings.DefaultRequestSeverity
                        }));
                }

                if (telemetrySettings.ProcessorSettings.AppInsightsProcessors.HasFlag(AppInsightsProcessors.SqlDependencyFilter))
                {
                    var sqlOptions = Options.Create(new SqlDependencyFilterOptions
                    {
                        Enabled = true,
                        DurationThresholdMSecs = telemetrySettings.ProcessorSettings.SqlDependencyDurationMSecs
                    });

                    builder.Use(next => new SqlDependencyFilterProcessor(next, sqlOptions));
                }

                // The millisecond threshold becomes a TimeSpan, so 500 becomes half a second. A
                // dependency of exactly that duration is still dropped, because the comparison is
                // inclusive.
                if (telemetrySettings.ProcessorSettings.AppInsightsProcessors.HasFlag(AppInsightsProcessors.DependencyFilter))
                {
                    // When dependency tracking is off, this processor is still added but passes
                    // every item on unfiltered.
                    builder.Use(next => new DependencyTelemetryProcessor(next, new DependencyTelemetryConfiguration
                    {
                        ThresholdDuration = TimeSpan.FromMilliseconds(telemetrySettings.ProcessorSettings.DependencyDurationMSecs),
                        ExcludedTypes = telemetrySettings.ProcessorSettings.DependencyExcludedTypes,
                        DependencyDurationByTypesMSecs = telemetrySettings.ProcessorSettings.DependencyDurationByTypesMSecs,
                        IsEnabled = telemetrySettings.EnableDependencyTrackingTelemetryModule
                    }));
                }

                if (telemetrySettings.ProcessorSettings.AppInsightsProcessors.HasFlag(AppInsightsProcessors.TraceFilter))
                {
                    builder.Use(next => new TmhTraceProcessor(next, new TmhTraceProcessorConfiguration() { ExcludedTraces = telemetrySettings.ProcessorSettings.ExcludedTraces }));
                }

                if (telemetrySettings.ProcessorSettings.AppInsightsProcessors.HasFlag(AppInsightsProcessors.MaskPiiTelemetry))
                {
                    builder.Use(next => new MaskPiiTelemetryProcessor(next, new MaskPiiTelemetryConfiguration { MaskTextRegularExpression = telemetrySettings.ProcessorSettings.MaskTextRegularExpression }));
                }
            }

            // Sampling is added after all filters, using the configured excluded types. The second
            // argument is passed as null.
            if (telemetrySettings.EnableAdaptiveSampling)
            {
                builder.UseAdaptiveSampling(telemetrySettings.AdaptiveSamplingExcludedTypes, null);
            }

            builder.Build();
        }

        internal static IApplicationBuilder UseAppInsightsTelemetry(
            this IApplicationBuilder app,
            Func<IServiceProvider, ITelemetryContext> contextProvider,
            TmhTelemetryConfiguration telemetrySettings
        )
        {
            // contextProvider is passed as a constructor argument to the middleware.
            // telemetrySettings is not used in this method.
            app.UseMiddleware<AppInsightsMiddleware>(contextProvider);

            return app;
        }
    }
}
