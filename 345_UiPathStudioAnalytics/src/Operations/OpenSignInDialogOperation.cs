/*
 * Declares a Studio telemetry operation, named after its class, that carries one attribute-tagged
 * flag.
 */
using TelemetryClient.Contracts.Attributes;

namespace UiPath.Studio.Analytics.Operations
{
    public class OpenSignInDialogOperation : StudioTelemetryOperation
    {
        public OpenSignInDialogOperation(string name = null) : base(nameof(OpenSignInDialogOperation))
        {
        }

        /// <summary>
        /// Marked with TelemetryProperty, and false until set.
        /// </summary>
        [TelemetryProperty]
        public bool FirstRun { get; set; }
    }
}
