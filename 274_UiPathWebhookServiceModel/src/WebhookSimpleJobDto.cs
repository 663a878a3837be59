/*
 * Short job record used by single-job and stopped-jobs events; its Release.Id feeds their
 * EventSourceId.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.WebhookService.Model
{
	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public class WebhookSimpleJobDto
	{
		public long Id { get; set; }

		public Guid Key { get; set; }

		public JobState State { get; set; }

		public DateTime? StartTime { get; set; }

		public DateTime? EndTime { get; set; }

		public string Info { get; set; }

		/// <summary>
		/// Only output arguments, as raw JSON; input arguments are not part of this record.
		/// </summary>
		public Newtonsoft.Json.Linq.JToken OutputArguments { get; set; }

		public WebhookSimpleRobotDto Robot { get; set; }

		public WebhookSimpleReleaseDto Release { get; set; }
	}
}
