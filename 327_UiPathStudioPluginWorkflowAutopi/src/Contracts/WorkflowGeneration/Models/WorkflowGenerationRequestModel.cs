namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowGeneration.Models;

/// <summary>
/// A workflow generation request that the features send through the autopilot client's shell endpoint.
/// </summary>
public class WorkflowGenerationRequestModel
{
}
