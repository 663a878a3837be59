/*
 * Castle Windsor facility that, once Init runs, watches each later component registration. It
 * appends the ITelemetryInstrumentationInterceptor to any component whose implementation type
 * carries TelemetryInstrumentationAttribute on the class or on a public method.
 */
using System.Linq;
using Castle.Core;
using Castle.MicroKernel;

namespace UiPath.Platform.Telemetry.Abstractions
{
    public class TelemetryInstrumentationFacility : IFacility
    {
        public void Init(IKernel kernel, Castle.Core.Configuration.IConfiguration facilityConfig)
        {
            kernel.ComponentRegistered += Kernel_ComponentRegistered;
        }

        public void Terminate()
        {
        }

        private void Kernel_ComponentRegistered(string key, IHandler handler)
        {
            // Inherited attributes count in both checks, but GetMethods returns only public
            // methods, so an attribute on a private method alone adds no interceptor.
            if (handler.ComponentModel.Implementation.IsDefined(typeof(TelemetryInstrumentationAttribute), true) ||
                handler.ComponentModel.Implementation.GetMethods().Any(mi => mi.IsDefined(typeof(TelemetryInstrumentationAttribute), true)))
            {
                handler.ComponentModel.Interceptors.AddLast(InterceptorReference.ForType<ITelemetryInstrumentationInterceptor>());
            }
        }
    }
}
