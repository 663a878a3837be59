/*
 * Ping payload, created by the converter for "ping"; carries no WebhookEvent attribute.
 */
using System;

namespace UiPath.WebhookService.Model
{
	public sealed class PingEventDto : EventDto
	{
		public override string Type => WebhookEvents.Ping;

		public string Id { get; set; }

		public Uri Url { get; set; }

		public bool AllowInsecureSsl { get; set; }
	}
}
