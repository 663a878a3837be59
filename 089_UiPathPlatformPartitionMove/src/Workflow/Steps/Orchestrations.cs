/*
 * Name constants for the six workflow orchestrations, one for each stage in Activities. Because
 * each value comes from nameof, it matches its identifier exactly.
 */
namespace UiPath.Platform.Partition.Move.Workflow.Steps;

public static class Orchestrations
{
    public const string PreMaintenanceOnDestinationOrchestration = nameof(PreMaintenanceOnDestinationOrchestration);
    public const string MaintenanceOnSourceOrchestration = nameof(MaintenanceOnSourceOrchestration);
    public const string DataMoveOnDestinationOrchestration = nameof(DataMoveOnDestinationOrchestration);
    public const string FinalizeOnDestinationOrchestration = nameof(FinalizeOnDestinationOrchestration);
    public const string RollbackOnDestinationOrchestration = nameof(RollbackOnDestinationOrchestration);
    public const string DeleteOnSourceOrchestration = nameof(DeleteOnSourceOrchestration);
}
