/*
 * Adds no telemetry: each intercepted call goes straight on through Proceed, recording nothing.
 */
using Castle.DynamicProxy;

namespace UiPath.Platform.Telemetry.Abstractions
{
    public sealed class NullTelemetryInstrumentationInterceptor : ITelemetryInstrumentationInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            invocation.Proceed();
        }
    }
}
