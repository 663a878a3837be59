/*
 * Holds the event name strings for webhooks as constants, grouped by process, queue, queue item,
 * job, schedule, robot and task, plus one custom event. Most values take the form resource.event
 * with a lower-case resource and a camelCase event.
 */
namespace UiPath.Orchestrator.Application.Webhooks
{
    public static class WebhookEvents
    {
        public const string ProcessCreated = "process.created";

        public const string ProcessUpdated = "process.updated";

        public const string ProcessDeleted = "process.deleted";

        public const string QueueCreated = "queue.created";

        public const string QueueUpdated = "queue.updated";

        public const string QueueDeleted = "queue.deleted";

        /// <summary>
        /// Queue item values use a camelCase queueItem prefix, and the transaction events spell out
        /// transaction in full.
        /// </summary>
        public const string QueueItemAdded = "queueItem.added";

        public const string QueueItemTxStarted = "queueItem.transactionStarted";

        public const string QueueItemTxCompleted = "queueItem.transactionCompleted";

        public const string QueueItemTxFailed = "queueItem.transactionFailed";

        public const string QueueItemTxAbandoned = "queueItem.transactionAbandoned";

        /// <summary>
        /// The value uses the singular job prefix, like the other job events.
        /// </summary>
        public const string JobsCreated = "job.created";

        public const string JobStarted = "job.started";

        public const string JobFaulted = "job.faulted";

        public const string JobCompleted = "job.completed";

        public const string JobStopped = "job.stopped";

        public const string JobSuspended = "job.suspended";

        public const string ScheduleFailed = "schedule.failed";

        public const string RobotCreated = "robot.created";

        public const string RobotUpdated = "robot.updated";

        public const string RobotDeleted = "robot.deleted";

        /// <summary>
        /// The value is robot.status rather than a name built from the constant's wording.
        /// </summary>
        public const string RobotSessionChanged = "robot.status";

        /// <summary>
        /// Unlike the others, this value has no resource prefix or dot.
        /// </summary>
        public const string Custom = "custom";

        public const string TaskCreated = "task.created";

        public const string TaskAssignmentChanged = "task.assignmentChanged";

        public const string TaskCompleted = "task.completed";

        public const string TaskSaved = "task.saved";
    }
}
