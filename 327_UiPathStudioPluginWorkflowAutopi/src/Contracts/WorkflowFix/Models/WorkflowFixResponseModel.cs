namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Models;

/// <summary>
/// The fix service's answer: why the workflow fails and, when it could fix it, the fixed workflow.
/// </summary>
public class WorkflowFixResponseModel
{
    public string Id { get; set; }

    public string Reasoning { get; set; }

    public string FixedWorkflow { get; set; }
}
