/*
 * Name constants for workflow activities, grouped by the stage they belong to: pre-maintenance and
 * data move, finalize and rollback on the destination, maintenance and delete on the source, plus
 * fail-fast callbacks. Each value is produced by nameof, so it always equals its constant's
 * identifier, and renaming a constant changes the string it yields. Most stages end with a
 * Callback activity.
 */
namespace UiPath.Platform.Partition.Move.Workflow.Steps;

public static class Activities
{
    public const string PreMaintenanceOnDestinationActivity = nameof(PreMaintenanceOnDestinationActivity);
    public const string PreMaintenanceOnDestinationCallbackActivity = nameof(PreMaintenanceOnDestinationCallbackActivity);

    public const string MaintenanceOnSourceActivity = nameof(MaintenanceOnSourceActivity);
    public const string MaintenanceOnSourceMarkStateActivity = nameof(MaintenanceOnSourceMarkStateActivity);
    public const string MaintenanceOnSourceCallbackActivity = nameof(MaintenanceOnSourceCallbackActivity);

    public const string DataMoveOnDestinationActivity = nameof(DataMoveOnDestinationActivity);
    public const string DataMoveOnDestinationServiceSpecificActivity = nameof(DataMoveOnDestinationServiceSpecificActivity);
    public const string DataMoveOnDestinationCallbackActivity = nameof(DataMoveOnDestinationCallbackActivity);

    public const string FinalizeOnDestinationActivity = nameof(FinalizeOnDestinationActivity);
    public const string FinalizeOnDestinationCallbackActivity = nameof(FinalizeOnDestinationCallbackActivity);

    /// <summary>
    /// The rollback stage has the most activities, four in all: the main activity, state cleanup, a
    /// service-specific step and the callback.
    /// </summary>
    public const string RollbackOnDestinationActivity = nameof(RollbackOnDestinationActivity);
    public const string RollbackOnDestinationCleanStateActivity = nameof(RollbackOnDestinationCleanStateActivity);
    public const string RollbackOnDestinationServiceSpecificActivity = nameof(RollbackOnDestinationServiceSpecificActivity);
    public const string RollbackOnDestinationCallbackActivity = nameof(RollbackOnDestinationCallbackActivity);

    public const string DeleteOnSourceActivity = nameof(DeleteOnSourceActivity);
    public const string DeleteOnSourceMarkStateActivity = nameof(DeleteOnSourceMarkStateActivity);
    public const string DeleteOnSourceServiceSpecificActivity = nameof(DeleteOnSourceServiceSpecificActivity);
    public const string DeleteOnSourceCallbackActivity = nameof(DeleteOnSourceCallbackActivity);

    /// <summary>
    /// Two fail-fast callback variants exist; the second one's name indicates that it also passes a
    /// reason.
    /// </summary>
    public const string FailFastCallbackActivity = nameof(FailFastCallbackActivity);
    public const string FailFastCallbackWithReasonActivity = nameof(FailFastCallbackWithReasonActivity);
}
