/*
 * Adds the telemetry instrumentation facility to the Windsor container during bootstrapping, but
 * only when the telemetry options read from the settings provider have instrumentation enabled.
 * The provider is resolved just for this check and released right after.
 */
using Abp;
using Abp.Dependency;

using Microsoft.ApplicationInsights.Extensibility;

using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Services.Telemetry;
using UiPath.Orchestrator.Telemetry.Abstractions;

namespace UiPath.Orchestrator.Web.ApplicationInsights
{
	public static class ApplicationInsightsBootstrapperExtensions
	{
		public static void AddTelemetryInstrumentationFacility(this AbpBootstrapperOptions options)
		{
			using (var settingsProvider = options.IocManager.ResolveAsDisposable<ISettingsProvider>())
			{
				if (TelemetryOptions.FromConfig(settingsProvider.Object).InstrumentationEnabled)
				{
					options.IocManager.IocContainer.AddFacility<TelemetryInstrumentationFacility>();
				}
			}
		}
	}
}
