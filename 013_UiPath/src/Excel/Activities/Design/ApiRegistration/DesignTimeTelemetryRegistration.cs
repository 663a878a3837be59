using TelemetryClient.Implementations.Configuration;
using UiPath.Shared.Telemetry.Services;
using UiPath.Studio.Activities.Api;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    /// <summary>
    /// Builds the designers' telemetry client once the package runs in the studio.
    /// </summary>
    internal class DesignTimeTelemetryRegistration : ApiRegistrationBase
    {
        public override bool CanPerformRegistration(IWorkflowDesignApi api)
        {
            return true;
        }

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            DesignTimeTelemetryService.Client ??= new TelemetryClientBuilder().Build();
        }
    }
}
