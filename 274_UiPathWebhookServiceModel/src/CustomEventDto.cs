/*
 * Custom event whose free-form payload goes into EventData, keyed by property name.
 */
namespace UiPath.WebhookService.Model
{
	[WebhookEvent(WebhookEvents.Custom)]
	public class CustomEventDto : EventDto
	{
		public AnyObjectDto EventData { get; set; }

		public override string Type => WebhookEvents.Custom;
	}
}
