/*
 * Open-ended JSON object: every property it receives is kept by name in DynamicProperties.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UiPath.WebhookService.Model
{
	public class AnyObjectDto
	{
		[JsonExtensionData]
		public Dictionary<string, object> DynamicProperties { get; set; } = new Dictionary<string, object>();
	}
}
