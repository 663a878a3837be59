using Castle.DynamicProxy;

namespace UiPath.Orchestrator.Telemetry.Abstractions
{
    /// <summary>
    /// The interceptor that <see cref="TelemetryInstrumentationFacility"/> attaches, by this
    /// service type, to components marked with <see cref="TelemetryInstrumentationAttribute"/>.
    /// </summary>
    public interface ITelemetryInstrumentationInterceptor : IInterceptor
    {
    }
}
