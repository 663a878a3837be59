// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Theme
{
    /// <summary>A designer's theme behaviour (one per designer).</summary>
    public interface IDesignerThemeBehavior
    {
    }

    public class DesignerThemeBehavior : IDesignerThemeBehavior
    {
    }
}
