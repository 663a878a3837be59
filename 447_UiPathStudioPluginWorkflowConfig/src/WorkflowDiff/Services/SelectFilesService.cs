// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.WorkflowDiff.Services
{
    /// <summary>The choice of the files to compare.</summary>
    public interface ISelectFilesService
    {
    }

    public class SelectFilesService : ISelectFilesService
    {
    }
}
