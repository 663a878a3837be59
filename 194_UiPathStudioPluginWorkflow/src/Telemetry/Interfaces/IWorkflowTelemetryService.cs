namespace UiPath.Studio.Plugin.Workflow.Telemetry.Interfaces;

public interface IWorkflowTelemetryService
{
}
