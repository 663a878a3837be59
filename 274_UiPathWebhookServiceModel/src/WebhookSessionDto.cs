/*
 * One robot session status entry for the robot.status event, giving state, reporting time,
 * unresponsiveness and any license error.
 */
using System;
using UiPath.Orchestrator.DataContracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UiPath.WebhookService.Model
{
	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public class WebhookSessionDto
	{
		public long SessionId { get; set; }

		public long RobotId { get; set; }

		public string HostMachineName { get; set; }

		public RobotState State { get; set; }

		public DateTime ReportingTime { get; set; }

		public bool IsUnresponsive { get; set; }

		/// <summary>
		/// Null when the session reports no license error code.
		/// </summary>
		public LicenseErrorCode? LicenseErrorCode { get; set; }
	}
}
