using Serilog;
using UiPath.IdentityServer.Infrastructure.Data;

namespace DataMigrator.Cli.Migrators;

/// <summary>
/// Migrates an installation's host data for the cluster (k8s) deployment: the host's Active
/// Directory connection is soft-deleted.
/// </summary>
public class K8SMigrator : IMigrator
{
    private readonly Func<ApplicationDbContext> _destinationDbContextFactory;
    private readonly int _batchSize;
    private readonly ILogger _logger;

    public K8SMigrator(Func<ApplicationDbContext> destinationDbContextFactory, int batchSize, ILogger logger)
    {
        _destinationDbContextFactory = destinationDbContextFactory;
        _batchSize = batchSize;
        _logger = logger;
    }

    public async Task MigrateAsync()
    {
        _logger.Information("Starting the k8s migration (batch size {batchSize})", _batchSize);
        await new K8sDirectoryConnectionMigrator(_destinationDbContextFactory, _logger).MigrateAsync();
        _logger.Information("Finished the k8s migration");
    }
}
