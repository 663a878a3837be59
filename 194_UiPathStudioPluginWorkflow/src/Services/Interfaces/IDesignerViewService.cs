using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.AddInFramework;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// The workflow domain's service over the views of the open designers, which the shell's
    /// details windows show.
    /// </summary>
    public interface IDesignerViewService
    {
        /// <summary>
        /// The property inspector of that workflow's designer, marshalled for the shell; null when
        /// the workflow has no designer open.
        /// </summary>
        Task<UiElementMarshalToken> GetPropertyInspectorView(string workflowId);
    }
}
