namespace UiPath.Studio.Plugin.Workflow.Telemetry.Interfaces;

/// <summary>Sends the workflow plug-in's telemetry events, each with its properties.</summary>
public interface IWorkflowTelemetryService
{
    Task FireEventAsync(string eventName, IEnumerable<WorkflowParameter> parameters);
}
