// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.WorkflowDiff
{
    /// <summary>One side of a workflow comparison.</summary>
    public class DiffFileInfo
    {
    }
}
