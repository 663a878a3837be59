/*
 * Robot event payloads carrying robot lists, plus the session-status event, which maps to
 * "robot.status".
 */
using System.Collections.Generic;

namespace UiPath.WebhookService.Model
{
	/// <summary>
	/// Shared by the created, updated and deleted events; EventSourceId is not set.
	/// </summary>
	public abstract class BaseRobotEventDto : EventDto
	{
		public IEnumerable<WebhookRobotDto> Robots { get; set; }
	}

	[WebhookEvent(WebhookEvents.RobotCreated)]
	public class RobotCreatedEventDto : BaseRobotEventDto
	{
		public override string Type => WebhookEvents.RobotCreated;
	}

	[WebhookEvent(WebhookEvents.RobotDeleted)]
	public class RobotDeletedEventDto : BaseRobotEventDto
	{
		public override string Type => WebhookEvents.RobotDeleted;
	}

	[WebhookEvent(WebhookEvents.RobotUpdated)]
	public class RobotUpdatedEventDto : BaseRobotEventDto
	{
		public override string Type => WebhookEvents.RobotUpdated;
	}

	[WebhookEvent(WebhookEvents.RobotSessionChanged)]
	public class SessionEventDto : EventDto
	{
		public IEnumerable<WebhookSessionDto> Sessions { get; set; }

		public override string Type => WebhookEvents.RobotSessionChanged;
	}
}
