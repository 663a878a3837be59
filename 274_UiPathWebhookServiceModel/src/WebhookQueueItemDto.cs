/*
 * Queue-related payload records: queue definitions, queue items with their processing exception,
 * and process schedules used by the schedule-failed event. The queue item nests a robot, a
 * reviewing user and an exception record, and holds its specific content and output as
 * string-keyed dictionaries. DefaultNamingStrategy keeps each property name as declared.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using UiPath.Orchestrator.DataContracts.Queues;

namespace UiPath.WebhookService.Model
{
	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public sealed class WebhookProcessingExceptionDto
	{
		public string Reason { get; set; }

		public string Details { get; set; }

		public ProcessingExceptionType Type { get; set; }

		public string AssociatedImageFilePath { get; set; }
	}

	/// <summary>
	/// Schedule snapshot sent with the schedule-failed event; it references its release and
	/// executor robots in their simple forms.
	/// </summary>
	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public sealed class WebhookProcessScheduleDto
	{
		public long Id { get; set; }

		public string Name { get; set; }

		public bool Enabled { get; set; }

		public string EnvironmentId { get; set; }

		public string EnvironmentName { get; set; }

		public string StartProcessCron { get; set; }

		public UiPath.Orchestrator.DataContracts.StartStrategy StartStrategy { get; set; }

		/// <summary>
		/// Nullable, unlike StartStrategy, so a schedule may carry no stop strategy.
		/// </summary>
		public UiPath.Orchestrator.DataContracts.StopStrategy? StopStrategy { get; set; }

		public string ExternalJobKey { get; set; }

		public string TimeZoneId { get; set; }

		public string TimeZoneIana { get; set; }

		[Obsolete("This parameter is obsolete. Please use calendarId instead.")]
		public bool UseCalendar { get; set; }

		public long? CalendarId { get; set; }

		public WebhookSimpleReleaseDto Release { get; set; }

		public IEnumerable<WebhookSimpleRobotDto> ExecutorRobots { get; set; }

		/// <summary>
		/// Raw JSON arguments, passed through without a fixed shape.
		/// </summary>
		public Newtonsoft.Json.Linq.JToken InputArguments { get; set; }
	}

	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public sealed class WebhookQueueDefinitionDto
	{
		public long Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public int MaxNumberOfRetries { get; set; }
		public bool AcceptAutomaticallyRetry { get; set; }
		public bool EnforceUniqueReference { get; set; }
		public int SlaInMinutes { get; set; }
		public int RiskSlaInMinutes { get; set; }
	}

	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public sealed class WebhookQueueItemDto
	{
		public long Id { get; set; }
		public Guid Key { get; set; }
		public string Reference { get; set; }
		/// <summary>
		/// Single item events use this value as EventSourceId, even when no Queue object is sent.
		/// </summary>
		public long QueueDefinitionId { get; set; }
		public ProcessingStatus Status { get; set; }
		public ReviewStatus ReviewStatus { get; set; }
		/// <summary>
		/// Separate record with reason, details, exception type and image path.
		/// </summary>
		public WebhookProcessingExceptionDto ProcessingException { get; set; }
		public DateTime? DueDate { get; set; }
		public Priority Priority { get; set; }
		public DateTime CreationTime { get; set; }
		public DateTime? DeferDate { get; set; }
		public DateTime? StartProcessing { get; set; }
		public DateTime? EndProcessing { get; set; }
		public int SecondsInPreviousAttempts { get; set; }
		public long? AncestorId { get; set; }
		public int RetryNumber { get; set; }
		public string Progress { get; set; }
		/// <summary>
		/// Holds the reviewer's id alongside the nested ReviewerUser record.
		/// </summary>
		public long? ReviewerUserId { get; set; }
		public WebhookRobotDto Robot { get; set; }
		public WebhookSimpleUserDto ReviewerUser { get; set; }
		/// <summary>
		/// Free-form key-value data; values deserialize as whatever Json.NET produces for untyped
		/// objects.
		/// </summary>
		public IDictionary<string, object> SpecificContent { get; set; }
		public IDictionary<string, object> Output { get; set; }
	}
}
