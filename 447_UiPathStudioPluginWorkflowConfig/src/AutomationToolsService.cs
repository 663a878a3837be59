// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>The automation tools offered in the designer.</summary>
    public interface IAutomationToolsService
    {
    }

    public class AutomationToolsService : IAutomationToolsService
    {
    }
}
