/*
 * Short robot reference of id, name and machine name, used in jobs and schedules.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UiPath.WebhookService.Model
{
	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public sealed class WebhookSimpleRobotDto
	{
		public long Id { get; set; }

		public string Name { get; set; }

		public string MachineName { get; set; }
	}
}
