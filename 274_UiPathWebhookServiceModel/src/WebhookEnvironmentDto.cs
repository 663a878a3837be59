/*
 * Environment reference with Id, Name and Description, held by releases and listed by robots.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UiPath.WebhookService.Model
{
	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public sealed class WebhookEnvironmentDto
	{
		public long Id { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }
	}
}
