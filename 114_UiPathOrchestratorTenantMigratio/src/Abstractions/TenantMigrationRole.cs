namespace UiPath.Orchestrator.TenantMigrations.Abstractions;

/// <summary>
/// The side of a tenant move that this orchestrator plays: Source exports the tenant, Target
/// imports it.
/// </summary>
public enum TenantMigrationRole
{
    Source = 1,

    Target = 2
}
