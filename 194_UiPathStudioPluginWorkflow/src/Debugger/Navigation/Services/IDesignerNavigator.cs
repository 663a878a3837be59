using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services
{
    /// <summary>
    /// Highlights an activity in the designer of its workflow, and clears a workflow's highlights.
    /// </summary>
    internal interface IDesignerNavigator
    {
        void Highlight(WorkflowHighlight highlight);

        void ClearHighlighting(string workflowId);
    }
}
