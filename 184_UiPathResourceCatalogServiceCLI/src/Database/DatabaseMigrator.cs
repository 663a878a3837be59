/*
 * Applies EF Core migrations with a best-effort rollback. MigrateAsync records the last applied
 * migration, then migrates to the requested target. If that throws, it migrates back to the
 * recorded name and reports whether the rollback worked. Each step opens its own DbContext from
 * the injected factory, and error messages collect in Errors for the caller to print.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using UiPath.ResourceCatalogService.Tools.Core;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;

namespace UiPath.ResourceCatalogService.CLI.Database
{
    public class DatabaseMigrator
    {
        private readonly Func<EntitiesDbContext> _dbContextFactory;
        private readonly ILogger _logger;
        /// <summary>
        /// Messages are only appended, never cleared, so one instance keeps messages from every
        /// run.
        /// </summary>
        private readonly List<string> _errors = new();
        public IReadOnlyList<string> Errors => _errors.AsReadOnly();

        public DatabaseMigrator(Func<EntitiesDbContext> dbContextFactory)
        {
            _dbContextFactory = dbContextFactory;
            this._logger = ConsoleLoggerFactory.CreateLogger<DatabaseMigrator>();
        }

        public async Task<DatabaseMigrationResult> MigrateAsync(string migrationName)
        {
            // get last migration name
            string lastMigration;
            try
            {
                // Reading this before migrating is what makes a rollback possible. A failure here,
                // including a non-relational provider, yields InvalidSchemaVersion without
                // touching the schema.
                lastMigration = await LastAppliedMigrationAsync();
            }
            catch (Exception e)
            {
                this._logger.LogError(e, "Exception {Message}", e.Message);
                _errors.Add(e.Message);

                return DatabaseMigrationResult.InvalidSchemaVersion;
            }

            // apply migrations
            try
            {
                await MigrateDatabaseToAsync(migrationName);
                return DatabaseMigrationResult.Success;
            }
            catch (Exception e)
            {
                this._logger.LogError(e, "Exception {Message}", e.Message);
                _errors.Add(e.Message);
                // The rollback outcome, not Success, becomes the result, and the original
                // exception message stays in Errors.
                return await RollbackDatabaseChangesAsync(lastMigration);
            }
        }

        [SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Use in services")]
        public async Task<string> LastAppliedMigrationAsync()
        {
            await using var dbContext = _dbContextFactory();

            // The existence check needs the relational creator; any other provider ends in an
            // exception.
            if (dbContext.Database.GetService<IDatabaseCreator>() is not RelationalDatabaseCreator databaseCreator)
            {
                throw new ApplicationException("RelationalDatabaseCreator");
            }

            // A missing database gives null instead of throwing, so a first migration against an
            // empty server can proceed.
            if (!await databaseCreator.ExistsAsync())
            {
                return null;
            }

            var allMigrations = await dbContext.Database.GetAppliedMigrationsAsync();

            return allMigrations.LastOrDefault();
        }

        [SuppressMessage("Usage", "EF1001:Internal EF Core API usage.", Justification = "False positive.")]
        [SuppressMessage("Naming", "CA1716:Identifiers should not match keywords", Justification = "Follow the parameter name as required by the Migrator.")]
        [SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Use in services")]
        private async Task MigrateDatabaseToAsync(string targetMigration)
        {
            await using var dbContext = _dbContextFactory();

            var migrator = dbContext.Database.GetService<IMigrator>();

            // A null target migrates to the newest migration, while "0" reverts every migration.
            await migrator.MigrateAsync(targetMigration);

            // cleanup mig history if migrating to 0
            if (targetMigration == "0")
            {
                string dbTableMigrationHistoryName = "resx._MigrationHistory";

                await dbContext.Database.ExecuteSqlRawAsync($"IF OBJECT_ID('{dbTableMigrationHistoryName}', 'U') IS NOT NULL \n" +
                    $"                        DROP TABLE {dbTableMigrationHistoryName};");
            }
        }

        private async Task<DatabaseMigrationResult> RollbackDatabaseChangesAsync(string lastMigration)
        {
            try
            {
                // With no recorded migration, as on a brand-new database, there is nothing to
                // return to, so the rollback is reported as failed without being tried.
                if (String.IsNullOrWhiteSpace(lastMigration))
                {
                    return DatabaseMigrationResult.RollbackFailed;
                }

                // Targeting the earlier name reverts any migrations the failed run had already
                // applied after it.
                await MigrateDatabaseToAsync(lastMigration);

                return DatabaseMigrationResult.RollbackSuccessful;
            }
            catch (Exception e)
            {
                this._logger.LogError(e, "Exception {Message}", e.Message);
                return DatabaseMigrationResult.RollbackFailed;
            }
        }
    }
}
