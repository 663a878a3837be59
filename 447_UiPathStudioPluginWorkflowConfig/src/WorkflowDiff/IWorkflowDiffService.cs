// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.WorkflowDiff
{
    /// <summary>The comparison of two workflow files.</summary>
    public interface IWorkflowDiffService
    {
    }
}
