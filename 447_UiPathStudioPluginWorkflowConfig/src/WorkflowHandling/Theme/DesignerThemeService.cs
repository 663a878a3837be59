// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Theme
{
    /// <summary>The workflow designer's theme (one per domain).</summary>
    public interface IDesignerThemeService
    {
    }

    public class DesignerThemeService : IDesignerThemeService
    {
    }
}
