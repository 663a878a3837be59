/*
 * Event names as string constants, mostly in the form group.action, plus lookups that read them
 * back through reflection. The converter calls IsDefined on a Type value it has no case for, to
 * decide between a plain EventDto and an error. GetAllValues lists every name. Any new public
 * const string added here is picked up by both lookups without other changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UiPath.WebhookService.Model
{
	/// <summary>
	/// === IMPLEMENTATION CROSS-REFERENCES ===
	/// Server side: resource or method names
	/// Client-side: parameter names
	/// </summary>
	public static class WebhookEvents
	{
		// For process/release webhooks
		public const string ProcessCreated = "process.created";
		public const string ProcessUpdated = "process.updated";
		public const string ProcessDeleted = "process.deleted";

		// For queue webhooks
		public const string QueueCreated = "queue.created";
		public const string QueueUpdated = "queue.updated";
		public const string QueueDeleted = "queue.deleted";

		public const string QueueItemAdded = "queueItem.added";
		public const string QueueItemTxStarted = "queueItem.transactionStarted";
		public const string QueueItemTxCompleted = "queueItem.transactionCompleted";
		public const string QueueItemTxFailed = "queueItem.transactionFailed";
		public const string QueueItemTxAbandoned = "queueItem.transactionAbandoned";

		// For jobs
		public const string JobsCreated = "job.created";
		public const string JobStarted = "job.started";
		public const string JobFaulted = "job.faulted";
		public const string JobCompleted = "job.completed";
		public const string JobStopped = "job.stopped";
		public const string JobSuspended = "job.suspended";

		// For schedule
		public const string ScheduleFailed = "schedule.failed";

		// For robots
		public const string RobotCreated = "robot.created";
		public const string RobotUpdated = "robot.updated";
		public const string RobotDeleted = "robot.deleted";
		/// <summary>
		/// Constant name and value differ; events are matched by the value "robot.status".
		/// </summary>
		public const string RobotSessionChanged = "robot.status";

		// For custom events
		public const string Custom = "custom";

		// For test connection
		public const string Ping = "ping";

		// For human in the loop
		public const string TaskCreated = "task.created";
		public const string TaskAssignmentChanged = "task.assignmentChanged";
		public const string TaskCompleted = "task.completed";
		public const string TaskSaved = "task.saved";

		/// <summary>
		/// Compares with ordinal, case-sensitive Equals against each literal, so "Ping" and null
		/// both return false; the field scan runs again on every call.
		/// </summary>
		public static bool IsDefined(this string value)
			=> typeof(WebhookEvents).GetFields(BindingFlags.Public | BindingFlags.Static)
				.Where(f => f.IsLiteral && f.FieldType == typeof(string))
				.Any(f => f.GetRawConstantValue().ToString().Equals(value));

		/// <summary>
		/// Deferred: the fields are read when the result is enumerated, not when this is called.
		/// </summary>
		public static IEnumerable<string> GetAllValues()
			=> typeof(WebhookEvents).GetFields(BindingFlags.Public | BindingFlags.Static)
				.Where(f => f.IsLiteral && f.FieldType == typeof(string))
				.Select(f => f.GetRawConstantValue().ToString());
	}
}
