using System;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    /// <summary>
    /// Raises the events of one open workflow designer.
    /// </summary>
    public interface IDesignerEventsSubscriber
    {
        /// <summary>
        /// Raised each time the designer's validation has run.
        /// </summary>
        event EventHandler ValidationCompleted;
    }
}
