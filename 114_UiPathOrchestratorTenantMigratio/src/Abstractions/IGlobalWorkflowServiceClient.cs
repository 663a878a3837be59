using UiPath.Orchestrator.TenantMigrations.Api;

namespace UiPath.Orchestrator.TenantMigrations.Abstractions;

/// <summary>
/// Reports the outcome of a migration step to the service that drives the migration, at the
/// callback address it gave with the request.
/// </summary>
public interface IGlobalWorkflowServiceClient
{
    Task SendResponseAsync(Uri callbackUrl, TenantMigrationResponse response);
}
