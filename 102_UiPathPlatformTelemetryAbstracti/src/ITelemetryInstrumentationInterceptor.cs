using Castle.DynamicProxy;

namespace UiPath.Platform.Telemetry.Abstractions
{
    /// <summary>
    /// The interceptor that TelemetryInstrumentationFacility attaches, by this service type, to
    /// components marked with TelemetryInstrumentationAttribute.
    /// </summary>
    public interface ITelemetryInstrumentationInterceptor : IInterceptor
    {
    }
}
