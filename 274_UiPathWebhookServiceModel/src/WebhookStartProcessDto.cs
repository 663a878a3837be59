/*
 * Start request details for the jobs-created event: which release, the strategy, target robots,
 * job count and source.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.WebhookService.Model
{
	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public sealed class WebhookStartProcessDto
	{
		/// <summary>
		/// Nullable, so the release key may be absent.
		/// </summary>
		public Guid? ReleaseKey { get; set; }

		public StartStrategy Strategy { get; set; }

		public IEnumerable<long> RobotIds { get; set; }

		public int JobsCount { get; set; }

		public JobSource Source { get; set; }
	}
}
