/*
 * Turns calls into events: Open raises OpenTriggered carrying the search context, and OnClosed
 * raises Closed carrying the reason. Each event is raised through SafeInvoke and only when a
 * handler is attached.
 */
using System;
using System.Security.Permissions;
using UiPath.Shared.Events;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Search;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    public class AddActivitySearchCommandService : MarshalByRefServiceBase, IAddActivitySearchCommandService
    {
        public event EventHandler<CloseEventArgs> Closed;

        public event EventHandler<OpenEventArgs> OpenTriggered;

        public void OnClosed(CloseReason closeReason)
        {
            Closed?.SafeInvoke(this, new CloseEventArgs(closeReason));
        }

        public void Open(ActivitySearchContext searchContext)
        {
            OpenTriggered?.SafeInvoke(this, new OpenEventArgs(searchContext));
        }
    }

    /// <summary>
    /// Marked serializable so these arguments can be copied when the event is raised across an
    /// application domain boundary.
    /// </summary>
    [Serializable]
    public class OpenEventArgs : EventArgs
    {
        public OpenEventArgs(ActivitySearchContext searchContext)
        {
            SearchContext = searchContext;
        }

        public ActivitySearchContext SearchContext { get; }
    }
}
