/*
 * Process events are modelled as release payloads: each class maps a process.* name to a list of
 * releases, and none sets EventSourceId.
 */
using System.Collections.Generic;

namespace UiPath.WebhookService.Model
{
	public abstract class BaseReleaseEventDto : EventDto
	{
		/// <summary>
		/// Full release records, including environment and input arguments.
		/// </summary>
		public IEnumerable<WebhookReleaseDto> Releases { get; set; }
	}

	[WebhookEvent(WebhookEvents.ProcessCreated)]
	public class ReleaseCreatedEventDto : BaseReleaseEventDto
	{
		public override string Type => WebhookEvents.ProcessCreated;
	}

	[WebhookEvent(WebhookEvents.ProcessDeleted)]
	public class ReleaseDeletedEventDto : BaseReleaseEventDto
	{
		public override string Type => WebhookEvents.ProcessDeleted;
	}

	[WebhookEvent(WebhookEvents.ProcessUpdated)]
	public class ReleaseUpdatedEventDto : BaseReleaseEventDto
	{
		public override string Type => WebhookEvents.ProcessUpdated;
	}
}
