namespace UiPath.Orchestrator.TenantMigrations.Api;

/// <summary>
/// Scheduled: the work goes on in the background; Completed: it has ended (Success tells how).
/// </summary>
public enum TenantMigrationRequestStatus
{
    Scheduled,

    Completed
}
