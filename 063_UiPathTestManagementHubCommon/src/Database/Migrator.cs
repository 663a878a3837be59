/*
 * Registers FluentMigrator in a service collection. Each loaded assembly that exports a concrete
 * migration becomes a migration source. The runner targets SQL Server with the stored connection
 * string and a seven-minute command timeout, its tag filter is set from the constructor's tags,
 * and MigrationSettings is registered as a singleton for migrations to receive. Subclasses can
 * override the database setup and the choice of assemblies.
 */
using System;
using System.Linq;
using System.Reflection;
using FluentMigrator;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Initialization;
using Microsoft.Extensions.DependencyInjection;
using FluentRunner = FluentMigrator.Runner;

namespace UiPath.TestManagementHub.Common.Database
{
    public class Migrator : IMigrator
    {
        private readonly string _connectionString;
        private readonly string[] _tags;

        public Migrator(string connectionString, string[] tags)
        {
            _connectionString = connectionString;
            _tags = tags;
        }

        public void AddMigrationServices(IServiceCollection services, MigrationSettings migrationSettings)
        {
            var assemblies = GetMigrationAssemblies();
            foreach (var assembly in assemblies)
            {
                    // Each lambda captures its own assembly, because a foreach variable is fresh
                    // on every iteration, so every source item holds a different assembly.
                    services.AddSingleton<IAssemblySourceItem>(_ => new AssemblySourceItem(new[] { assembly }));
            }

            services
                .AddLogging(lb => lb.AddFluentMigratorConsole())
                .AddFluentMigratorCore()
                .ConfigureRunner(builder => ConfigureRunner(builder))
                .Configure<RunnerOptions>(opt =>
                {
                    // The constructor's tags become the runner's tag filter.
                    opt.Tags = _tags;
                })
                .AddSingleton(migrationSettings)
                .BuildServiceProvider();
        }

        /// <summary>
        /// The timeout covers every command the runner sends, so long data migrations get up to
        /// seven minutes each.
        /// </summary>
        protected virtual void ConfigureRunner(FluentRunner.IMigrationRunnerBuilder runnerBuilder) =>
            runnerBuilder
                .AddSqlServer()
                .WithGlobalConnectionString(_connectionString)
                .WithGlobalCommandTimeout(TimeSpan.FromMinutes(7));

        /// <summary>
        /// Dynamic assemblies are skipped because GetExportedTypes throws on them; only assemblies
        /// loaded at call time are scanned. The runner's own assembly (its version-table
        /// migrations) is no source: its exported conventions interface would be taken as the
        /// source's conventions.
        /// </summary>
        protected virtual Assembly[] GetMigrationAssemblies() =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a != typeof(IMigrationRunner).Assembly && a.GetExportedTypes().Any(t => !t.IsInterface && !t.IsAbstract && typeof(IMigration).IsAssignableFrom(t)))
                .Select(a => a).ToArray();
    }
}
