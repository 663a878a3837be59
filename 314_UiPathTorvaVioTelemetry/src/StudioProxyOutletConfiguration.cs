/*
 * This outlet configuration is tied to StudioProxyOutlet by its OutletType attribute and adds no
 * settings of its own.
 */
using TelemetryClient.Contracts.Outlets;
using TelemetryClient.Implementations.Configuration.Model;

namespace UiPath.TorvaVio.Telemetry
{
    [OutletType(typeof(StudioProxyOutlet))]
    class StudioProxyOutletConfiguration : OutletConfiguration
    {
        public StudioProxyOutletConfiguration()
        {
        }
    }
}
