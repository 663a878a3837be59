// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.WorkflowDiff.Services
{
    /// <summary>The information on the types that the compared workflows name.</summary>
    public interface ITypeInformationFactory
    {
    }

    public class TypeInformationFactory : ITypeInformationFactory
    {
    }
}
