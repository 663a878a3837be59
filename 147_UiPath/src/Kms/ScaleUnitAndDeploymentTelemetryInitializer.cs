/*
 * Adds deployment details to Application Insights telemetry. The constructor reads five
 * environment variables once and caches them. Initialize is then called for each telemetry item.
 * For trace, exception, request and dependency items, it writes the cached values as custom
 * properties through one shared helper.
 */
using System;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace Uipath.KMS
{
    public class ScaleUnitAndDeploymentTelemetryInitializer : ITelemetryInitializer
    {
        private readonly string _scaleUnitIndex;
        private readonly string _region;
        private readonly string _canary;
        private readonly string _deploymentType;
        private readonly string _version;

        /// <summary>
        /// Values are read only when the initializer is created, so later changes to the
        /// environment are not picked up, and a missing variable becomes an empty string rather
        /// than null.
        /// </summary>
        public ScaleUnitAndDeploymentTelemetryInitializer()
        {
            _scaleUnitIndex = Environment.GetEnvironmentVariable("scaleUnitIndex") ?? string.Empty;
            _region = Environment.GetEnvironmentVariable("region") ?? string.Empty;
            _canary = Environment.GetEnvironmentVariable("Canary") ?? string.Empty;
            _deploymentType = Environment.GetEnvironmentVariable("DeploymentType") ?? string.Empty;
            _version = Environment.GetEnvironmentVariable("AutomationCloudVersion") ?? string.Empty;
        }

        public void Initialize(ITelemetry telemetry)
        {
            // Telemetry of any other type passes through without the extra properties.
            switch (telemetry)
            {
                case TraceTelemetry trace:
                    AddCustomDimensions(trace);
                    break;
                case ExceptionTelemetry exception:
                    AddCustomDimensions(exception);
                    break;
                case RequestTelemetry request:
                    AddCustomDimensions(request);
                    break;
                case DependencyTelemetry dependency:
                    AddCustomDimensions(dependency);
                    break;
            }
        }

        /// <summary>
        /// Assigning through the indexer overwrites any property of the same name already set on
        /// the item.
        /// </summary>
        private void AddCustomDimensions(ISupportProperties telemetry)
        {
            telemetry.Properties["ScaleUnitIndex"] = _scaleUnitIndex;
            telemetry.Properties["Region"] = _region;
            telemetry.Properties["Canary"] = _canary;
            telemetry.Properties["DeploymentType"] = _deploymentType;
            telemetry.Properties["Version"] = _version;
        }
    }
}
