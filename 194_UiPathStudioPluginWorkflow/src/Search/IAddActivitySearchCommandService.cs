using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Search;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    /// <summary>
    /// Executes the add activity from search result command.
    /// Used for the communication between designer's appdomain and robot's appdomain.
    /// </summary>
    public interface IAddActivitySearchCommandService
    {
        /// <summary>
        /// Open and OnClosed raise OpenTriggered and Closed, which carry the request to the other
        /// app domain.
        /// </summary>
        void Open(ActivitySearchContext searchContext);
        event System.EventHandler<OpenEventArgs> OpenTriggered;
        void OnClosed(CloseReason closeReason);
        event System.EventHandler<CloseEventArgs> Closed;
    }
}
