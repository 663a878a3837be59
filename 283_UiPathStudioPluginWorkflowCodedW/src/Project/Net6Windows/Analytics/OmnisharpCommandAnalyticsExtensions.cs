/*
 * Adds telemetry to an Omnisharp command: WithAnalytics subscribes a wrapper to the command's
 * Executing and Faulted events, then returns the same command cast to the caller's type. Each
 * event sends an action under the friendly name, with a JSON success or failure message.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using UiPath.Studio.Analytics;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Analytics;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analytics
{
	[ExcludeFromCodeCoverage]
    internal static class OmnisharpCommandAnalyticsExtensions
	{
		public static T WithAnalytics<T>(this IOmnisharpCommand command, string friendlyName, ITelemetryProvider telemetryProvider = null)
		{
			// A null provider falls back to the shared AnalyticsClient instance.
			telemetryProvider ??= AnalyticsClient.Instance;

			// The wrapper isn't stored; the command's event handlers keep it alive.
			new AnalyticsActionWrapper(command, telemetryProvider, friendlyName);

			// Throws InvalidCastException if the command isn't a T.
			return (T)command;
		}

		private class AnalyticsActionWrapper
		{
			private readonly ITelemetryProvider _telemetryProvider;
			private readonly string _friendlyName;

			public AnalyticsActionWrapper(IOmnisharpCommand command, ITelemetryProvider telemetryProvider, string friendlyName)
			{
				_friendlyName = friendlyName;
				_telemetryProvider = telemetryProvider;
				command.Executing += OnExecuted;
				command.Faulted += OnFaulted;
			}

			/// <summary>
			/// Success is reported when Executing fires.
			/// </summary>
			private void OnExecuted(object sender, EventArgs args) => 
				_telemetryProvider.TrackAction(_friendlyName, JsonConvert.SerializeObject(CodedWorkflowAnalyticsMessage.Success()));

			private void OnFaulted(object sender, AnalyticsErrorEventArgs args) =>
				_telemetryProvider.TrackAction(_friendlyName,
					JsonConvert.SerializeObject(CodedWorkflowAnalyticsMessage.Failed(args.Message, args.ErrorDetails, args.StackTrace)));
		}
	}
}
