/*
 * Tooltip and help link text that describe an activity type.
 */
namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IActivityTypeInformation
    {
        string Tooltip { get; }
        string HelpLink { get; }
    }
}
