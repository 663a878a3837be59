using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// Sets busy state at designer and activity level for a given designer.
    /// </summary>
    public interface IDesignerBusyServiceManager
    {
        /// <summary>
        /// Designer level busy state
        /// </summary>
        void UpdateDesignerBusyState(IWorkflowDesigner designer, bool isBusy);

        /// <summary>
        /// Designer level busy state and activity level busy loaders.
        /// </summary>
        void UpdateActivitiesBusyState(IWorkflowDesigner designer, bool isBusy);
        /// <summary>
        /// Changes the text shown while busy.
        /// </summary>
        void UpdateBusyMessage(string message);
    }
}
