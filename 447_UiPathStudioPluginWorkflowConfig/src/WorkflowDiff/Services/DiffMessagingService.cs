// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.WorkflowDiff.Services
{
    /// <summary>The messages of a workflow comparison.</summary>
    public interface IDiffMessagingService
    {
    }

    public class DiffMessagingService : IDiffMessagingService
    {
    }
}
