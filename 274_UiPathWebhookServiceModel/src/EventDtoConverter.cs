/*
 * Picks the concrete EventDto subclass for incoming JSON from its Type string, so that
 * JsonCreationConverter can fill that instance with the remaining properties. Each event name in
 * WebhookEvents has a case below that maps it to one class. A name listed in WebhookEvents but
 * missing from the switch falls back to a plain EventDto, and anything else throws. Only
 * deserialization goes through here, since the base converter does not write.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.WebhookService.Model
{
	internal class EventDtoConverter : JsonCreationConverter<EventDto>
	{
		private const string TypePropertyName = nameof(EventDto.Type);

		protected override EventDto Create(Type objectType, JToken jObject)
		{
			// Reads the case-sensitive "Type" key; when it is missing, type is null, matches no
			// case, and IsDefined(null) is false, so the call ends in the NotSupportedException.
			var type = jObject.Value<string>(TypePropertyName);
			// The class is chosen from the JSON alone, and objectType does not affect it; matching
			// is exact, so "Job.Created" falls through every case.
			switch (type)
			{
				case WebhookEvents.Ping:
					return new PingEventDto();

				case WebhookEvents.QueueCreated:
					return new QueueCreatedEventDto();
				case WebhookEvents.QueueDeleted:
					return new QueueDeletedEventDto();
				case WebhookEvents.QueueUpdated:
					return new QueueUpdatedEventDto();

				case WebhookEvents.QueueItemAdded:
					return new QueueItemAddedEventDto();
				case WebhookEvents.QueueItemTxAbandoned:
					return new QueueItemsAbandonedEventDto();
				case WebhookEvents.QueueItemTxCompleted:
					return new QueueItemCompletedEventDto();
				case WebhookEvents.QueueItemTxFailed:
					return new QueueItemFailedEventDto();
				case WebhookEvents.QueueItemTxStarted:
					return new QueueItemStartedEventDto();

				case WebhookEvents.JobCompleted:
					return new JobCompletedEventDto();
				case WebhookEvents.JobFaulted:
					return new JobFaultedEventDto();
				case WebhookEvents.JobsCreated:
					return new JobsCreatedEventDto();
				case WebhookEvents.JobStopped:
					return new JobsStoppedEventDto();
				case WebhookEvents.JobStarted:
					return new JobStartedEventDto();
				case WebhookEvents.JobSuspended:
					return new JobSuspendedEventDto();

				case WebhookEvents.ProcessCreated:
					return new ReleaseCreatedEventDto();
				case WebhookEvents.ProcessDeleted:
					return new ReleaseDeletedEventDto();
				case WebhookEvents.ProcessUpdated:
					return new ReleaseUpdatedEventDto();

				case WebhookEvents.ScheduleFailed:
					return new ProcessScheduleFailedEventDto();

				case WebhookEvents.RobotCreated:
					return new RobotCreatedEventDto();
				case WebhookEvents.RobotDeleted:
					return new RobotDeletedEventDto();
				case WebhookEvents.RobotUpdated:
					return new RobotUpdatedEventDto();
				case WebhookEvents.RobotSessionChanged:
					return new SessionEventDto();

				case WebhookEvents.TaskAssignmentChanged:
					return new TaskAssignmentChangedEventDto();
				case WebhookEvents.TaskCompleted:
					return new TaskCompletedEventDto();
				case WebhookEvents.TaskCreated:
					return new TaskCreatedEventDto();
				case WebhookEvents.TaskSaved:
					return new TaskSavedEventDto();

				case WebhookEvents.Custom:
					return new CustomEventDto();
			}

			// A name defined in WebhookEvents with no case above still deserializes, as a plain
			// EventDto carrying only the base fields.
			if (WebhookEvents.IsDefined(type))
			{
				return new EventDto();
			}

			throw new NotSupportedException("Object cannot be converted to a known Event type");
		}
	}
}
