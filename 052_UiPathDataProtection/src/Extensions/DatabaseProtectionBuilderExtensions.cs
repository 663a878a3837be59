/*
 * Registers DatabaseProtectionProvider as a scoped IDatabaseProtectionProvider. The factory closes
 * over the given settings object and resolves the logger from the scope; GetRequiredService throws
 * if no logger is registered.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.IdentityServer.Application.Settings;

namespace UiPath.DataProtection.Extensions
{
    public static class DatabaseProtectionBuilderExtensions
    {
        public static IServiceCollection AddDatabaseProtection(this IServiceCollection services, DatabaseProtectionSettings dbProtectionSettings)
        {
            services.AddScoped<IDatabaseProtectionProvider, DatabaseProtectionProvider>(serviceProvider =>
            {
                var logger = serviceProvider.GetRequiredService<Platform.Logging.Abstractions.IUiPathLogger<DatabaseProtectionProvider>>();
                // Each scope builds a new provider that rebuilds its key chain from the same
                // settings instance.
                return new DatabaseProtectionProvider(dbProtectionSettings, logger);
            });

            return services;
        }
    }
}
