/*
 * Full job record used in the jobs-created payload, with robot and release details and raw input
 * and output arguments.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.WebhookService.Model
{
	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public sealed class WebhookJobDto
	{
		public long Id { get; set; }

		public Guid Key { get; set; }

		public DateTime? StartTime { get; set; }

		public DateTime? EndTime { get; set; }

		public JobState State { get; set; }

		public string Source { get; set; }

		public JobSourceType SourceType { get; set; }

		public Guid BatchExecutionKey { get; set; }

		public string Info { get; set; }

		public long? StartingScheduleId { get; set; }

		public string ReleaseName { get; set; }

		public JobType Type { get; set; }

		public string HostMachineName { get; set; }

		public WebhookRobotDto Robot { get; set; }

		/// <summary>
		/// JobsCreatedEventDto takes the first job's Release.Id as its EventSourceId.
		/// </summary>
		public WebhookReleaseDto Release { get; set; }

		/// <summary>
		/// Kept as a JToken, so any JSON shape passes through unchanged.
		/// </summary>
		public JToken InputArguments { get; set; }

		public JToken OutputArguments { get; set; }
	}
}
