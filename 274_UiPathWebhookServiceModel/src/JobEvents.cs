/*
 * Job event payloads: each concrete class pins its Type to one WebhookEvents name, and
 * EventSourceId is derived from the release of the job involved, so the webhook can be filtered by
 * that release id.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.WebhookService.Model
{
	public abstract class BaseJobEventDto : EventDto
	{
		public WebhookSimpleJobDto Job { get; set; }

		/// <summary>
		/// Example: a Job whose Release has Id 7 yields 7; a null Job or a null Release yields
		/// null.
		/// </summary>
		public override long? EventSourceId => Job?.Release?.Id;
	}

	[WebhookEvent(WebhookEvents.JobCompleted)]
	public class JobCompletedEventDto : BaseJobEventDto
	{
		public override string Type => WebhookEvents.JobCompleted;
	}

	[WebhookEvent(WebhookEvents.JobFaulted)]
	public class JobFaultedEventDto : BaseJobEventDto
	{
		public override string Type => WebhookEvents.JobFaulted;
	}

	[WebhookEvent(WebhookEvents.JobsCreated)]
	public class JobsCreatedEventDto : BaseJobEventDto
	{
		public WebhookStartProcessDto StartInfo { get; set; }

		public IEnumerable<WebhookJobDto> Jobs { get; set; }

		/// <summary>
		/// Reads Jobs, not the inherited Job: the first job's release Id, or null when Jobs is null
		/// or empty.
		/// </summary>
		public override long? EventSourceId => Jobs?.FirstOrDefault()?.Release?.Id;

		public override string Type => WebhookEvents.JobsCreated;
	}

	[WebhookEvent(WebhookEvents.JobStopped)]
	public class JobsStoppedEventDto : BaseJobEventDto
	{
		public IEnumerable<WebhookSimpleJobDto> Jobs { get; set; }

		public override long? EventSourceId => Jobs?.FirstOrDefault()?.Release?.Id;

		public override string Type => WebhookEvents.JobStopped;
	}

	[WebhookEvent(WebhookEvents.JobStarted)]
	public class JobStartedEventDto : BaseJobEventDto
	{
		public override string Type => WebhookEvents.JobStarted;
	}

	[WebhookEvent(WebhookEvents.JobSuspended)]
	public class JobSuspendedEventDto : BaseJobEventDto
	{
		public override string Type => WebhookEvents.JobSuspended;
	}
}
