using System.Linq;
using Castle.Core;
using Castle.MicroKernel;
using Castle.MicroKernel.Facilities;

namespace UiPath.Orchestrator.Telemetry.Abstractions
{
    /// <summary>
    /// Attaches the registered <see cref="ITelemetryInstrumentationInterceptor"/> to each component
    /// whose class, or one of whose public methods, carries <see cref="TelemetryInstrumentationAttribute"/>.
    /// </summary>
    public class TelemetryInstrumentationFacility : AbstractFacility
    {
        protected override void Init()
        {
            Kernel.ComponentRegistered += (key, handler) =>
            {
                var implementation = handler.ComponentModel.Implementation;
                if (implementation.IsDefined(typeof(TelemetryInstrumentationAttribute), true) ||
                    implementation.GetMethods().Any(method => method.IsDefined(typeof(TelemetryInstrumentationAttribute), true)))
                {
                    handler.ComponentModel.Interceptors.AddLast(InterceptorReference.ForType<ITelemetryInstrumentationInterceptor>());
                }
            };
        }
    }
}
