/*
 * Registers audit ingestion with dependency injection: it sets up the audit DbContext from the
 * given connection string and retry options, then adds the ingestion service.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Audit.Client.Interfaces;
using UiPath.Platform.Audit.Client.Services;
using UiPath.Platform.AuditService.Data;
using UiPath.Platform.AuditService.Data.DbContexts;

namespace UiPath.Platform.Audit.Client
{
    public static class ServicesExtensions
    {
        public static IServiceCollection AddAuditIngestion(
            this IServiceCollection services,
            string connectionString,
            DatabaseRetryOptions databaseRetryOptions)
        {
            services.AddAuditDbContext(connectionString, databaseRetryOptions);
            // Scoped, so each DI scope gets one service instance.
            services.AddScoped<IAuditIngestionService, AuditIngestionService>();

            return services;
        }
    }
}
