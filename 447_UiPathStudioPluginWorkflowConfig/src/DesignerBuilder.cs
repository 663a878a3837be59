// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>Builds a workflow designer (one per designer).</summary>
    public interface IDesignerBuilder
    {
    }

    public class DesignerBuilder : IDesignerBuilder
    {
    }
}
