namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Interfaces;

/// <summary>
/// The fix card of a workflow's error.
/// </summary>
internal interface IWorkflowFixCardViewModel : IFixCardViewModel
{
}

/// <summary>
/// Shows the workflow fix panel in the autopilot panel while a project is loaded and the fix is available.
/// </summary>
internal interface IWorkflowFixPanelManager
{
}
