/*
 * Declares a Studio telemetry operation whose reported name is its own class name.
 */
namespace UiPath.Studio.Analytics.Operations
{
    public class OpenConnectToOrchestratorOperation : StudioTelemetryOperation
    {
        /// <summary>
        /// nameof fixes the base name at compile time.
        /// </summary>
        public OpenConnectToOrchestratorOperation(string name = null) : base(nameof(OpenConnectToOrchestratorOperation))
        {
        }
    }
}
