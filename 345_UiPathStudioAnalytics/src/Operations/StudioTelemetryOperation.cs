using TelemetryClient.Contracts.Model;
using UiPath.Service.Api;

namespace UiPath.Studio.Analytics.Operations
{
    /// <summary>
    /// A telemetry operation of the studio, filed under the studio's container.
    /// </summary>
    public abstract class StudioTelemetryOperation : TelemetryOperation
    {
        protected StudioTelemetryOperation(string name) : base(name, TelemetryHelpers.StudioContainerName)
        {
        }
    }
}
