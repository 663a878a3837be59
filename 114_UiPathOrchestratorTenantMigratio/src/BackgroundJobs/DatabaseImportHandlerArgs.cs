/*
 * Import task arguments: the base data-move fields plus the tenant mappings applied during import.
 */
using UiPath.Platform.DatabaseOperations.DataMigration.Importer;

namespace UiPath.Orchestrator.TenantMigrations.BackgroundJobs;

public class DatabaseImportHandlerArgs : DataMoveBaseTaskHandlerArgs
{
    public IEnumerable<ImportMapping> TenantMappings { get; set; } = null!;
}
