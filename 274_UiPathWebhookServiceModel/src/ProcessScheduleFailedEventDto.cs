/*
 * Schedule-failure payload: the failed schedule plus a Reason string; EventSourceId stays null.
 */
namespace UiPath.WebhookService.Model
{
	[WebhookEvent(WebhookEvents.ScheduleFailed)]
	public class ProcessScheduleFailedEventDto : EventDto
	{
		public WebhookProcessScheduleDto ProcessSchedule { get; set; }

		public string Reason { get; set; }

		public override string Type => WebhookEvents.ScheduleFailed;
	}
}
