/*
 * Storage-move task arguments: the base fields plus copy type and database-move checksum.
 */
namespace UiPath.Orchestrator.TenantMigrations.BackgroundJobs;

public class StorageMoveTaskHandlerArgs : DataMoveBaseTaskHandlerArgs
{
    public DataMoveCopyType DataMoveCopyType { get; set; }

    public string DatabaseMoveChecksum { get; set; } = null!;
}
