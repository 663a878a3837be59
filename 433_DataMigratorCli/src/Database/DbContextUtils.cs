/*
 * Builds Entity Framework Core options for SQL Server contexts: each call creates a new builder,
 * applies the provider setup and returns its Options.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.IdentityServer.Infrastructure.Extensions;
using UiPath.Kms.Infrastructure;

namespace DataMigrator.Cli.Database;

public static class DbContextUtils
{
    /// <summary>
    /// Passes migrationsAssembly and the timeout in minutes unchanged to
    /// UseSqlServerWithMigrations; null and -1 are only the defaults used when a caller omits them.
    /// </summary>
    public static DbContextOptions<T> GetOptions<T>(string connectionString, string migrationsAssembly = null, int commandTimeoutInMins = -1)
        where T : DbContext
        => new DbContextOptionsBuilder<T>()
            .UseSqlServerWithMigrations(connectionString, migrationsAssembly, commandTimeoutInMins)
            .Options;

    public static DbContextOptions<KmsDbContext> GetKmsDbContextOptions(string connectionString)
        => new DbContextOptionsBuilder<KmsDbContext>()
            .UseSqlServer(connectionString, KmsDatabaseConfig.GetSqlDatabaseOptionsAction())
            .Options;
}
