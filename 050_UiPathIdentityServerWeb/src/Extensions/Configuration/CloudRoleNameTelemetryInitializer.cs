/*
 * Stamps every Application Insights telemetry item with the cloud role name given at construction,
 * so all telemetry from this service is grouped under that one role.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    public class CloudRoleNameTelemetryInitializer : ITelemetryInitializer
    {
        public CloudRoleNameTelemetryInitializer(string roleName)
        {
            RoleName = roleName;
        }

        private string RoleName { get; }

        public void Initialize(ITelemetry telemetry)
        {
            telemetry.Context.Cloud.RoleName = RoleName;
        }
    }
}
