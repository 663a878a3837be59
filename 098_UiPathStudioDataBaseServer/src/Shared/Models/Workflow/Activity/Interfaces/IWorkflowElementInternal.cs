using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity.Interfaces
{
    /// <summary>
    /// A workflow element whose id the parser sets.
    /// </summary>
    public interface IWorkflowElementInternal : IWorkflowElement
    {
        void SetId(string id);
    }
}
