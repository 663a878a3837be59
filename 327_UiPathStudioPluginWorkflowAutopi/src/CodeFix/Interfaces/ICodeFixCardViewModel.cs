using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Interfaces;

/// <summary>
/// The fix card of a coded workflow's compile error.
/// </summary>
internal interface ICodeFixCardViewModel : IFixCardViewModel
{
}
