using Microsoft.EntityFrameworkCore;
using Serilog;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace DataMigrator.Cli.Seeders;

/// <summary>
/// Reads and writes the host partition's rows for the migrators. The writers only track their
/// changes; the caller saves them.
/// </summary>
public static class SeederHelper
{
    /// <summary>
    /// The host partition, or null when the database has none yet.
    /// </summary>
    public static Task<Partition> GetHostPartitionAsync(ApplicationDbContext dbContext)
        => dbContext.Partitions.FirstOrDefaultAsync(p => p.Type == PartitionType.Host);

    /// <summary>
    /// Sets a partition-wide setting (one with no user) of the host partition, adding it when
    /// missing. A missing value (a key the configuration lacks) leaves the setting as it is.
    /// </summary>
    public static async Task SetHostSettingAsync(ApplicationDbContext dbContext, Partition hostPartition, string key, string value, ILogger logger)
    {
        if (value == null)
        {
            logger.Information("No value for host setting {key}; left as it is", key);
            return;
        }

        var setting = dbContext.Settings.Local.FirstOrDefault(s => s.PartitionId == hostPartition.Id && s.Key == key && s.UserId == null)
            ?? await dbContext.Settings.FirstOrDefaultAsync(s => s.PartitionId == hostPartition.Id && s.Key == key && s.UserId == null);
        if (setting == null)
        {
            logger.Information("Adding host setting {key}", key);
            dbContext.Settings.Add(new Setting { PartitionId = hostPartition.Id, Key = key, Value = value });
        }
        else
        {
            logger.Information("Updating host setting {key}", key);
            setting.Value = value;
        }
    }

    /// <summary>
    /// Adds the host partition's directory connection of the given type, or updates the
    /// configuration of the one it has. This version's connection table holds the configuration
    /// as plain text, so an encrypted configuration under the named key can't be stored.
    /// </summary>
    public static async Task<DirectoryConnection> AddHostDirectoryConnectionAsync(
        ApplicationDbContext dbContext,
        string type,
        string configuration,
        string encryptionKey,
        string encryptionKeyName,
        bool encryptConfiguration,
        ILogger logger)
    {
        if (encryptConfiguration)
        {
            throw new NotSupportedException($"Directory connections can't be stored encrypted with {encryptionKeyName}.");
        }

        var hostPartition = await GetHostPartitionAsync(dbContext)
            ?? throw new InvalidOperationException("The host partition does not exist.");
        var connection = await dbContext.DirectoryConnections
            .FirstOrDefaultAsync(c => c.PartitionId == hostPartition.Id && c.Type == type);
        if (connection == null)
        {
            logger.Information("Adding the host directory connection of type {type}", type);
            connection = new DirectoryConnection { PartitionId = hostPartition.Id, Type = type, CreationTime = DateTime.UtcNow };
            dbContext.DirectoryConnections.Add(connection);
        }
        else
        {
            logger.Information("Updating the host directory connection of type {type}", type);
            connection.LastModificationTime = DateTime.UtcNow;
        }

        connection.Configuration = configuration;
        return connection;
    }
}
