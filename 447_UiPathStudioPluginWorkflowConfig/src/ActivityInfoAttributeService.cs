// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>The activities' information attributes.</summary>
    public interface IActivityInfoAttributeService
    {
    }

    public class ActivityInfoAttributeService : IActivityInfoAttributeService
    {
    }
}
