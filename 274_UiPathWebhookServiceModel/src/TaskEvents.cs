/*
 * Task event payloads, each fixing the task record type of its Tasks list through the generic
 * parameter.
 */
using System.Collections.Generic;

namespace UiPath.WebhookService.Model
{
	/// <summary>
	/// The constraint limits T to BaseWebhookTaskDto subclasses, so each task record has at least
	/// the shared task fields; EventSourceId is not set.
	/// </summary>
	public abstract class BaseTaskEventDto<T> : EventDto
		where T : BaseWebhookTaskDto
	{
		public IEnumerable<T> Tasks { get; set; }
	}

	[WebhookEvent(WebhookEvents.TaskAssignmentChanged)]
	public class TaskAssignmentChangedEventDto : BaseTaskEventDto<WebhookTaskAssignmentChangedDto>
	{
		public override string Type => WebhookEvents.TaskAssignmentChanged;
	}

	[WebhookEvent(WebhookEvents.TaskCompleted)]
	public class TaskCompletedEventDto : BaseTaskEventDto<WebhookTaskCompletedDto>
	{
		public override string Type => WebhookEvents.TaskCompleted;
	}

	[WebhookEvent(WebhookEvents.TaskCreated)]
	public class TaskCreatedEventDto : BaseTaskEventDto<WebhookTaskCreatedDto>
	{
		public override string Type => WebhookEvents.TaskCreated;
	}

	[WebhookEvent(WebhookEvents.TaskSaved)]
	public class TaskSavedEventDto : BaseTaskEventDto<WebhookTaskSavedDto>
	{
		public override string Type => WebhookEvents.TaskSaved;
	}
}
