using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using UiPath.PartitionMove.Extensions;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.Sql.Interface;

namespace UiPath.IdentityServer.PartitionMove;

/// <summary>
/// Cleans an identity context's tables through the partition move library's cleaner (children
/// before parents), skipping the excluded tables and using the configured partition ID columns.
/// </summary>
public class IdentityTableCleaner : IIdentityTableCleaner
{
    private readonly ISqlDatabaseCleaner _sqlDatabaseCleaner;
    private readonly WorkerAppSettings _settings;
    private readonly IUiPathLogger<IdentityTableCleaner> _logger;

    public IdentityTableCleaner(ISqlDatabaseCleaner sqlDatabaseCleaner, IOptions<WorkerAppSettings> settings, IUiPathLogger<IdentityTableCleaner> logger)
    {
        _sqlDatabaseCleaner = sqlDatabaseCleaner;
        _settings = settings.Value;
        _logger = logger;
    }

    public async Task CleanAsync(string connectionString, Guid partitionId, string operationId, DbContext dbContext, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Cleaning the tables of {context} for organization {partitionId}...", dbContext.GetType().Name, partitionId);
        await _sqlDatabaseCleaner.CleanAsync(connectionString, operationId, partitionId, dbContext,
            _settings.GetExcludedTables(), _settings.GetPartitionIdColumns(), cancellationToken);
    }
}
