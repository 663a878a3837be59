/*
 * Declares a Studio telemetry operation reported under its own class name.
 */
namespace UiPath.Studio.Analytics.Operations
{
    public class OpenProfilesDialogOperation : StudioTelemetryOperation
    {
        /// <summary>
        /// nameof gives the base a fixed class-name string.
        /// </summary>
        public OpenProfilesDialogOperation(string name = null) : base(nameof(OpenProfilesDialogOperation))
        {
        }
    }
}
