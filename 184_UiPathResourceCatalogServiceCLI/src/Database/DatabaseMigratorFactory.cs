/*
 * Builds a DatabaseMigrator for SQL Server that takes its migrations from the assembly holding
 * EntitiesDbContext and keeps its history in resx._MigrationHistory. The options are built once,
 * and each call of the returned delegate creates a new EntitiesDbContext from them.
 */
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;
using UiPath.ResourceCatalogService.Tools.Core;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Helpers;

namespace UiPath.ResourceCatalogService.CLI.Database
{
    public static class DatabaseMigratorFactory
    {
        public static DatabaseMigrator Create(string connectionString, bool enableLogging = false)
        {
            var migrationsAssembly = typeof(EntitiesDbContext).Assembly.GetName().Name;

            var dbContextOptions = new DbContextOptionsBuilder<EntitiesDbContext>()
                .UseSqlServer(connectionString.EnsureEncryptOption(), builder =>
                {
                    builder.MigrationsAssembly(migrationsAssembly);
                    // This must stay in sync with the table name that DatabaseMigrator drops when
                    // migrating to "0".
                    builder.MigrationsHistoryTable("_MigrationHistory", "resx");
                });

            if (enableLogging)
            {
                dbContextOptions = dbContextOptions.UseLoggerFactory(loggerFactory: ConsoleLoggerFactory.Instance);
            }

            return new DatabaseMigrator(() => new EntitiesDbContext(dbContextOptions.Options));
        }
    }
}
