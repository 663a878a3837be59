/*
 * Holds string constants for ledger entity types and event names covering queues, queue items,
 * jobs, error logs, machines and machine sessions. Event names are a lower-camel subject, a dot,
 * then an action, as in "queueItem.deferred".
 */
namespace UiPath.Orchestrator;

public static class CommonLedgerEvents
{
    /// <summary>
    /// Entity type values carry no dot, unlike the event names below.
    /// </summary>
    public const string MachineEntityType = "machine";
    public const string SessionsEntityType = "sessions";

    public const string QueueAssigned = "queue.assigned";
    public const string QueueUnassigned = "queue.unassigned";
    /// <summary>
    /// The string does not match the constant name: QueueItemRetried maps to
    /// "queueItem.transactionRetried".
    /// </summary>
    public const string QueueItemRetried = "queueItem.transactionRetried";
    public const string QueueItemReviewStatusChanged = "queueItem.reviewStatusChanged";
    public const string QueueItemDeferred = "queueItem.deferred";
    public const string QueueItemUpdated = "queueItem.updated";
    public const string QueueItemTxDeleted = "queueItem.transactionDeleted";

    public const string JobTerminating = "job.terminating";
    public const string JobPending = "job.pending";
    public const string JobStopping = "job.stopping";
    public const string JobResumed = "job.resumed";

    public const string ErrorLogCreated = "errorlog.created";

    public const string MachineCreated = "machine.created";
    public const string MachineUpdated = "machine.updated";
    public const string MachineDeleted = "machine.deleted";

    /// <summary>
    /// Unlike the machine events above, this name ends in a property, "status", not a past-tense
    /// action.
    /// </summary>
    public const string MachineSessionChange = "machineSession.status";
}
