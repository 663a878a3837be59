namespace UiPath.Orchestrator.TenantMigrations.BackgroundJobs;

/// <summary>
/// What every data move step needs: the migration, the tenant, the intermediary storage (a folder
/// as a file URI, else a blob container SAS URL) and where to report.
/// </summary>
public class DataMoveBaseTaskHandlerArgs
{
    public string MigrationId { get; set; } = null!;

    public int TenantId { get; set; }

    public string TenantKey { get; set; } = null!;

    public Uri IntermediaryStorageConnection { get; set; } = null!;

    public string CallbackUrl { get; set; } = null!;
}
