/*
 * Creates an Entity Framework context for SQL Server from a connection string. BuildAndGet passes
 * the context type's own assembly name to GetSqlDatabaseOptionsAction, whose returned delegate
 * sets SQL Server options when the provider runs it.
 */
using System;
using System.Reflection;
using DataMigrator.Orchestrator.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using UiPath.IdentityServer.Application.Settings;

namespace OrganizationMigrationApp.Orchestrator
{
    public static class OrchestratorDbContextHelper
    {
        public static OrchestratorDbContext BuildAndGet(string connectionString)
        {
            return new OrchestratorDbContext(new DbContextOptionsBuilder<OrchestratorDbContext>().UseSqlServer(connectionString, GetSqlDatabaseOptionsAction(typeof(OrchestratorDbContext).GetTypeInfo().Assembly.GetName().Name)).Options);
        }

        public static Action<SqlServerDbContextOptionsBuilder> GetSqlDatabaseOptionsAction(string migrationsAssembly, DatabaseRetryOptions databaseRetryOptions = null)
        {
            // Without supplied options a default instance is used, so the delegate never reads
            // from null.
            databaseRetryOptions ??= new DatabaseRetryOptions();

            return builder =>
            {
                builder.UseCompatibilityLevel(120);
                builder.MigrationsAssembly(migrationsAssembly);
                // The delay is converted from seconds; the error codes are SQL error numbers
                // retried as transient.
                builder.EnableRetryOnFailure(databaseRetryOptions.MaxRetries, TimeSpan.FromSeconds(databaseRetryOptions.MaxRetryDelayInSeconds), databaseRetryOptions.ErrorCodes);
            };
        }
    }
}
