/*
 * Full robot record, with machine, type, hosting type, the environments it belongs to and its
 * execution settings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.WebhookService.Model
{
	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public sealed class WebhookRobotDto
	{
		public long Id { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// Nullable, so a robot may have no machine id.
		/// </summary>
		public long? MachineId { get; set; }

		public string MachineName { get; set; }

		public string Description { get; set; }

		public string Version { get; set; }

		public string UserName { get; set; }

		public RobotType Type { get; set; }

		public RobotHostingType HostingType { get; set; }

		public IEnumerable<WebhookEnvironmentDto> Environments { get; set; }

		/// <summary>
		/// Settings as a string-keyed dictionary of untyped values.
		/// </summary>
		public IDictionary<string, object> ExecutionSettings { get; set; }
	}
}
