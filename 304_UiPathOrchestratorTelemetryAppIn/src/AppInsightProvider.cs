using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility.Implementation;
using UiPath.Orchestrator.Telemetry.Abstractions;
using UiPath.Platform.Telemetry.AppInsights;
using PlatformTelemetry = UiPath.Platform.Telemetry;

namespace UiPath.Orchestrator.Telemetry.AppInsight
{
    /// <summary>
    /// The orchestrator's Application Insights provider: the platform's provider, whose
    /// operations the instrumentation interceptor opens with the orchestrator's options.
    /// </summary>
    public class AppInsightProvider : AppInsightsProvider, ITelemetryProvider
    {
        public AppInsightProvider(TelemetryClient telemetryClient)
            : base(telemetryClient)
        {
        }

        /// <summary>
        /// A standalone operation always starts a new one; otherwise the call is timed inside the
        /// current operation, or starts one when none is open.
        /// </summary>
        internal ITelemetryOperation GetTelemetryOperation<T>(OperationOptions operationOptions)
            where T : OperationTelemetry, new()
        {
            return new Operation(GetTelemetryOperation<T>(new PlatformTelemetry.Abstractions.OperationOptions
            {
                OperationName = operationOptions.OperationName,
                TelemetryScope = operationOptions.TelemetryScope == TelemetryOperationScope.StandaloneOperation
                    ? PlatformTelemetry.Abstractions.TelemetryOperationScope.New
                    : PlatformTelemetry.Abstractions.TelemetryOperationScope.Nested,
            }));
        }

        private sealed class Operation : ITelemetryOperation
        {
            private readonly PlatformTelemetry.AppInsights.ITelemetryOperation _operation;

            public Operation(PlatformTelemetry.AppInsights.ITelemetryOperation operation)
            {
                _operation = operation;
            }

            public bool? Success
            {
                get => _operation.Success;
                set => _operation.Success = value;
            }

            public void Dispose() => _operation.Dispose();
        }
    }
}
