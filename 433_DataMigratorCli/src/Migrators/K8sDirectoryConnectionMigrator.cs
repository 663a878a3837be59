/*
 * Soft-deletes the Active Directory connection (type "ad" or "ldapad") of the IdentityServer host
 * partition and logs the elapsed time. Nothing changes when there is no host partition or no such
 * connection.
 */
using Microsoft.EntityFrameworkCore;
using Serilog;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace DataMigrator.Cli.Migrators;

/// <summary>
/// Soft-deletes the host's Active Directory connection for k8s
/// </summary>
public class K8sDirectoryConnectionMigrator
{
    private const string MigratorName = "Service Fabric DirectoryConnection";
    private ILogger _logger;
    private readonly Func<ApplicationDbContext> _destinationDbContextFactory;

    public K8sDirectoryConnectionMigrator(Func<ApplicationDbContext> destinationDbContextFactory, ILogger logger)
    {
        _destinationDbContextFactory = destinationDbContextFactory;
        _logger = logger;
    }

    public async Task MigrateAsync()
    {
        _logger.Information("Starting migration for {migratorName}", MigratorName);
        var stopWatch = new System.Diagnostics.Stopwatch();
        stopWatch.Start();
        
        using(var destinationDbContext = _destinationDbContextFactory.Invoke())
        {
            var hostPartition = await Seeders.SeederHelper.GetHostPartitionAsync(destinationDbContext);
            if(hostPartition != null)
            {
                // FirstOrDefaultAsync picks at most one matching connection, so if the host
                // partition has several, only one is marked per run.
                var conn = await destinationDbContext.DirectoryConnections.
                    Where(c => c.PartitionId == hostPartition.Id)
                    .Where(c => c.Type == "ad" || c.Type == "ldapad").FirstOrDefaultAsync();
                if(conn != null)
                {
                    // The row is marked deleted and stamped with the UTC time rather than removed,
                    // and the save runs only in this case.
                    conn.IsDeleted = true;
                    conn.DeletionTime = DateTime.UtcNow;
                    await destinationDbContext.SaveChangesAsync();
                }
            }
        }
        stopWatch.Stop();
        _logger.Information("Finished migration for {migratorName}. The migration took {duration} msecs.", MigratorName, stopWatch.ElapsedMilliseconds);
    }
}
