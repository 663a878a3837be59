// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>The workflow designer's icons.</summary>
    public interface IDesignerIconsService
    {
    }

    public class DesignerIconsService : IDesignerIconsService
    {
    }
}
