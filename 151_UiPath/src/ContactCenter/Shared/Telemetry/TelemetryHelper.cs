using System;
using System.Activities;
using System.Diagnostics;
using TelemetryClient.Contracts;
using UiPath.Activities.Contracts;

namespace UiPath.ContactCenter.Shared.Telemetry
{
    /// <summary>
    /// An activity's telemetry: the operation it reports (package, version, workflow instance),
    /// the runtime's client, and how the run ended. Without a client the operation is only built.
    /// </summary>
    public class TelemetryHelper
    {
        public string ActivityPackageVersion { get; set; }
        public string ActivityName { get; set; }
        public string ActivityPackage { get; set; }

        public CustomTelemetryOperation GetTelemetryOperation(NativeActivityContext context, bool realtimeForms = false)
        {
            return new CustomTelemetryOperation(ActivityName, ActivityPackage)
            {
                PackageVersion = ActivityPackageVersion,
                WorkflowInstanceId = context.WorkflowInstanceId.ToString(),
                RealtimeForms = realtimeForms
            };
        }

        public ITelemetryClient GetTelemetryClient(NativeActivityContext context)
            => TelemetryProvider.GetClient(context.GetExtension<IWorkflowRuntime>());

        /// <summary>
        /// Records the result on the operation and ends it, which sends it (once); the message
        /// goes to the trace too when logTelemetry is set.
        /// </summary>
        public void SetTelemetryStatus(IOperation telemetry, CustomTelemetryOperation operation, string resultMsg, bool success, string extendedMsg, bool logTelemetry)
        {
            var result = string.IsNullOrEmpty(extendedMsg) ? resultMsg : resultMsg + ": " + extendedMsg;
            if (logTelemetry)
                Trace.TraceInformation($"{operation?.Name}: {result}");
            if (telemetry == null)
                return;
            telemetry.Success = success;
            if (operation != null)
                operation.Result = result;
            telemetry.Dispose();
        }

        /// <summary>Records a failure; it does not throw the exception itself.</summary>
        public void ThrowError(IOperation telemetry, CustomTelemetryOperation operation, Exception ex, string logMessage, bool logTelemetry)
        {
            if (logTelemetry)
                Trace.TraceError($"{logMessage}: {ex}");
            SetTelemetryStatus(telemetry, operation, "Failed", false, ex?.Message, false);
        }
    }
}
