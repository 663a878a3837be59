using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.AuditService.Data.DbContexts;

namespace UiPath.Platform.AuditService.Data
{
    public static class AuditDbContextExtensions
    {
        /// <summary>
        /// Registers the audit database context on SQL Server, retrying transient failures as the options say.
        /// </summary>
        public static IServiceCollection AddAuditDbContext(this IServiceCollection services, string connectionString, DatabaseRetryOptions databaseRetryOptions)
        {
            databaseRetryOptions ??= new DatabaseRetryOptions();

            return services.AddDbContext<AuditDbContext>(options => options.UseSqlServer(connectionString, sql =>
                sql.EnableRetryOnFailure(databaseRetryOptions.MaxRetries, TimeSpan.FromSeconds(databaseRetryOptions.MaxRetryDelayInSeconds), databaseRetryOptions.ErrorCodes)));
        }
    }
}
