/*
 * Registers one IUnifiedAuditClient singleton, choosing the no-op client or the real one from the
 * options passed in.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.UnifiedAudit.Client.Api.Interfaces;
using UiPath.Platform.UnifiedAudit.Client.Api.Options;
using UiPath.Platform.UnifiedAudit.Client.Api.Services;

namespace UiPath.Platform.UnifiedAudit.Client.Api.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Uses a freshly constructed UnifiedAuditOptions, so the choice rests on that type's default
    /// DisableAudit value.
    /// </summary>
    public static IServiceCollection ConfigureUnifiedAudit(this IServiceCollection services) =>
        ConfigureUnifiedAudit(services, new UnifiedAuditOptions());

    public static IServiceCollection ConfigureUnifiedAudit(
        this IServiceCollection services,
        UnifiedAuditOptions options)
    {
        // AddSingleton appends, so repeated calls add further registrations, and a single resolve
        // returns the last one.
        if (options.DisableAudit)
        {
            services.AddSingleton<IUnifiedAuditClient, NopUnifiedAuditClient>();
        }
        else
        {
            services.AddSingleton<IUnifiedAuditClient, UnifiedAuditClient>();
        }

        return services;
    }
}
