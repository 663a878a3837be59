/*
 * Registers three Entity Framework Core contexts against one SQL Server connection string and
 * builds the SQL Server option actions they share. Each context's migrations are read from the
 * assembly holding ApplicationUser. Each context also gets its own history table in the identity
 * schema, picked by context type in GetHistoryTableName, so three migration sets in one database
 * keep separate records. UseSqlServerWithMigrations reuses the same option action for callers who
 * build options themselves, optionally adding a command timeout.
 */
using System;
using System.Reflection;
using IdentityServer4.EntityFramework.DbContexts;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.SqlServer.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Infrastructure.Extensions
{
    public static class DatabaseConfigurationExtensions
    {
        public static IServiceCollection AddDbContexts(this IServiceCollection services, string connectionString)
        {
            // Short name of the entity assembly; all three contexts look for their migrations here
            // rather than in their own assemblies.
            string migrationsAssembly = typeof(ApplicationUser).GetTypeInfo().Assembly.GetName().Name;

            // Both the context and its options are registered as scoped, so each service scope
            // gets its own context instance.
            services.AddDbContext<ApplicationDbContext>(options =>
            {
                options.UseSqlServer(
                    connectionString,
                    GetSqlDatabaseOptionsAction<ApplicationDbContext>(migrationsAssembly)
                );
            }, ServiceLifetime.Scoped, ServiceLifetime.Scoped );

            services.AddDbContext<PersistedGrantDbContext>(options =>
            {
                options.UseSqlServer(
                    connectionString,
                    GetSqlDatabaseOptionsAction<PersistedGrantDbContext>(migrationsAssembly)
                );
            }, ServiceLifetime.Scoped, ServiceLifetime.Scoped);

            services.AddDbContext<IdentityServerConfigurationDbContext>(options =>
            {
                options.UseSqlServer(
                    connectionString,
                    GetSqlDatabaseOptionsAction<IdentityServerConfigurationDbContext>(migrationsAssembly)
                );
            }, ServiceLifetime.Scoped, ServiceLifetime.Scoped);

            return services;
        }

        /// <summary>
        /// When migrationsAssembly is null, MigrationsAssembly receives null, and EF Core then
        /// looks for migrations in the context's own assembly. A command timeout below zero keeps
        /// the provider's default; otherwise it is given in minutes.
        /// </summary>
        public static DbContextOptionsBuilder<T> UseSqlServerWithMigrations<T>(this DbContextOptionsBuilder<T> options, string connectionString, string migrationsAssembly = null, int commandTimeoutInMins = -1) where T : DbContext
        {
            var sqlOptions = GetSqlDatabaseOptionsAction<T>(migrationsAssembly);
            // Example: commandTimeoutInMins 2 runs the shared action and then sets a 120-second
            // command timeout; -1 passes the shared action through unchanged.
            return options.UseSqlServer(connectionString, commandTimeoutInMins < 0
                ? sqlOptions
                : optsBuilder =>
                {
                    sqlOptions(optsBuilder);
                    optsBuilder.CommandTimeout((int)TimeSpan.FromMinutes(commandTimeoutInMins).TotalSeconds);
                });
        }

        public static Action<SqlServerDbContextOptionsBuilder> GetSqlDatabaseOptionsAction<T>(string migrationsAssembly) where T : DbContext
        {
            return GetDatabaseOptionsAction<T, SqlServerDbContextOptionsBuilder, Microsoft.EntityFrameworkCore.SqlServer.Infrastructure.Internal.SqlServerOptionsExtension>(migrationsAssembly);
        }

        /// <summary>
        /// Generic over builder and extension types, so the same migration settings fit any
        /// relational provider whose builder U and options extension W form a matching pair.
        /// </summary>
        public static Action<U> GetDatabaseOptionsAction<T, U, W>(string migrationsAssembly) where T : DbContext where U : RelationalDbContextOptionsBuilder<U, W> where W : RelationalOptionsExtension, new()
        {
            return optsBuilder =>
            {
                optsBuilder.MigrationsAssembly(migrationsAssembly);
                optsBuilder.MigrationsHistoryTable(GetHistoryTableName<T>(), "identity");
            };
        }

        public static string GetHistoryTableName<T>()
        {
            var type = typeof(T);

            if (type == typeof(IdentityServerConfigurationDbContext))
            {
                return "__EFMigrationsHistory_Configuration";
            }
            if (type == typeof(PersistedGrantDbContext))
            {
                return "__EFMigrationsHistory_Grant";
            }
            // ApplicationDbContext, and any other context type, falls back to the default EF Core
            // history table name.
            return "__EFMigrationsHistory";
        }
    }
}
