/*
 * Declares a Studio telemetry operation reported under its own class name.
 */
namespace UiPath.Studio.Analytics.Operations
{
    public class OpenLicensingDialogOperation : StudioTelemetryOperation
    {
        /// <summary>
        /// nameof gives the base a fixed class-name string.
        /// </summary>
        public OpenLicensingDialogOperation(string name = null) : base(nameof(OpenLicensingDialogOperation))
        {
        }
    }
}
