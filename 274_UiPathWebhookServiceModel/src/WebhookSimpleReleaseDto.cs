/*
 * Release reference; its Id becomes EventSourceId for job events.
 */
namespace UiPath.WebhookService.Model
{
	public sealed class WebhookSimpleReleaseDto
	{
		public long Id { get; set; }

		public string Key { get; set; }

		public string ProcessKey { get; set; }
	}
}
