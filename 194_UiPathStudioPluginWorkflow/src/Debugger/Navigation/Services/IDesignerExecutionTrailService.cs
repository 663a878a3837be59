using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services
{
    /// <summary>
    /// The designer service that marks, in an open workflow, the activities that the last runs
    /// went through.
    /// </summary>
    public interface IDesignerExecutionTrailService
    {
        void AddExecutionTrail(ActivityExecutionTrail executionTrail);

        void ClearExecutionTrail();
    }
}
