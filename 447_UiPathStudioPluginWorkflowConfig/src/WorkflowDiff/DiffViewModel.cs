// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.WorkflowDiff
{
    /// <summary>The view model of a workflow comparison.</summary>
    public class DiffViewModel
    {
    }
}
