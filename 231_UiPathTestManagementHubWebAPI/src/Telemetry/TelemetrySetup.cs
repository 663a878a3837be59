/*
 * Registers telemetry services for dependency injection and attaches the matching request
 * middleware, driven by TmhTelemetryConfiguration. AddTmhTelemetry picks an implementation for
 * each channel. When the configuration is absent or disabled, both interfaces resolve to
 * NullTelemetry; otherwise technical and business telemetry are switched independently.
 * UseTmhTelemetry repeats the technical checks, so middleware is added only when AppInsights
 * technical services were registered. Only the AppInsights provider is handled, and any other
 * provider value throws NotImplementedException during startup.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Telemetry;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.WebAPI.Telemetry.AppInsights;
using UiPath.TestManagementHub.WebAPI.Telemetry.BusinessTelemetry;
using UiPath.TestManagementHub.WebAPI.Telemetry.BusinessTelemetry.Scheduler;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.WebAPI.Telemetry;

public static class TelemetrySetup
{
    public static void AddTmhTelemetry(this IServiceCollection services,
                                       TmhTelemetryConfiguration tmhTelemetrySettings,
                                       TelemetrySettings telemetrySettings)
    {
        // The context is registered in every case, including when telemetry is disabled, because
        // NullTelemetry's constructor requires it.
        services.AddScoped<ITelemetryContext, AppInsightsTelemetryContext>();
        if (tmhTelemetrySettings is null || !tmhTelemetrySettings.Enabled)
        {
            services.AddScoped<ITmhTelemetry, NullTelemetry>();
            services.AddScoped<ITmhBusinessTelemetry, NullTelemetry>();
            return;
        }

        if (tmhTelemetrySettings.TechnicalTelemetryEnabled)
        {
            switch (tmhTelemetrySettings.ProviderType)
            {
                case TelemetryProviderType.AppInsights:
                    AppInsightsSetup.AddAppInsightsTelemetry(services, tmhTelemetrySettings, telemetrySettings);
                    break;
                default:
                    // The exception message is the enum member's name; for a value with no named
                    // member, Enum.GetName returns null.
                    throw new NotImplementedException(Enum.GetName(typeof(TelemetryProviderType), tmhTelemetrySettings.ProviderType));
            }

            // TmhTelemetry is registered only after provider setup succeeds, so an unsupported
            // provider fails before any technical telemetry service is added.
            services.AddScoped<ITmhTelemetry, TmhTelemetry>();
        }
        else
        {
            services.AddScoped<ITmhTelemetry, NullTelemetry>();
        }

        if (tmhTelemetrySettings.BusinessTelemetryEnabled)
        {
            // The business telemetry service is a singleton that owns its TelemetryClient, while
            // the gatherer and the SQL executor are scoped.
            services.AddSingleton<ITmhBusinessTelemetry, TmhBusinessTelemetry>();
            services.AddScoped<IBusinessMetricsGatherer, BusinessMetricsGatherer>();
            services.AddSingleton<IBusinessEventDefinitions, BusinessEventDefinitions>();
            services.AddScoped<ITelemetrySqlCommandExecutor, TelemetrySqlCommandExecutor>();
            // Background business telemetry runs through the scheduler as three parts: an
            // initializer, a scoped task handler, and an interceptor for CoreBackgroundTask.
            services.AddSingleton<IBackgroundTaskInitializer, BusinessTelemetryTasksInitializer>();
            services.AddScheduler(options => options.AddTaskHandler<BusinessTelemetryBackgroundTaskHandler>(ServiceLifetime.Scoped));
            services.AddSingleton<UiPath.Scheduler.Core.BackgroundTasks.IBackgroundTaskInterceptor<CoreBackgroundTask>, BusinessTelemetryTasksInterceptor>();
        }
        else
        {
            services.AddScoped<ITmhBusinessTelemetry, NullTelemetry>();
        }
    }

    public static void UseTmhTelemetry(this IApplicationBuilder app, TmhTelemetryConfiguration telemetrySettings)
    {
        // The method also returns early when only business telemetry is on, because that path
        // registers no AppInsights technical services.
        if (telemetrySettings is null || !telemetrySettings.Enabled || !telemetrySettings.TechnicalTelemetryEnabled)
        {
            return;
        }

        switch (telemetrySettings.ProviderType)
        {
            case TelemetryProviderType.AppInsights:
                // The context is resolved from the given service provider through this delegate
                // rather than captured once here, because it is registered as scoped.
                app.UseAppInsightsTelemetry(sp => sp.GetService<ITelemetryContext>(), telemetrySettings);
                break;
            default:
                throw new NotImplementedException(Enum.GetName(typeof(TelemetryProviderType), telemetrySettings.ProviderType));
        }
    }
}
