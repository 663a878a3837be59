/*
 * Full release record, holding its environment and raw input arguments; BaseReleaseEventDto events
 * carry lists of it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UiPath.WebhookService.Model
{
	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public sealed class WebhookReleaseDto
	{
		public long Id { get; set; }

		/// <summary>
		/// Key is a string here, while WebhookStartProcessDto.ReleaseKey is a Guid.
		/// </summary>
		public string Key { get; set; }

		public string ProcessKey { get; set; }

		public string ProcessVersion { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public bool IsLatestVersion { get; set; }

		public WebhookEnvironmentDto Environment { get; set; }

		public JToken InputArguments { get; set; }
	}
}
