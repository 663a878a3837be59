/*
 * Receives one transformation result from JSON; source_value and err map to SourceValue and Error,
 * the rest by property name.
 */
using Newtonsoft.Json;

namespace UiPath.Semantic.Activities.Models
{
	internal class ValueTransformationResponse
	{
		[JsonProperty("source_value")]
		public string SourceValue { get; set; }

		public string Command { get; set; }

		public string Type { get; set; }

		public string Result { get; set; }

		[JsonProperty("err")]
		public string Error { get; set; }
	}
}
