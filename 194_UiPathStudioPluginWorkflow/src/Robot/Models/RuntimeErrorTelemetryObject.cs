/*
 * Payload of the RuntimeError telemetry event: failing activity type and error type.
 */
namespace UiPath.Studio.Plugin.Workflow.Robot.Models
{
    public class RuntimeErrorTelemetryObject
    {
        public string ActivityType { get; set; }
        public string Error { get; set; }
    }
}
