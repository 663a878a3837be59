using UiPath.Orchestrator.TenantMigrations.BackgroundJobs;
using UiPath.Orchestrator.TenantMigrations.Helpers;

namespace UiPath.Orchestrator.TenantMigrations.Abstractions;

/// <summary>
/// Checks a data move request before any data is read or written; a failure comes back as a
/// result, not an exception.
/// </summary>
public interface ITenantMigrationValidator
{
    Task<OperationResult> ValidateDataMoveAsync(DataMoveBaseTaskHandlerArgs args, TenantMigrationRole role);
}
