// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.WorkflowDiff.Services
{
    /// <summary>The types that the compared workflows name.</summary>
    public interface ITypeResolverService
    {
    }

    public class TypeResolverService : ITypeResolverService
    {
    }
}
