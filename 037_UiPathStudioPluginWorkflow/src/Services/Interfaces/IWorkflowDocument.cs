/*
 * Extends the shared contracts workflow document with a WorkflowId string.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IWorkflowDocument : UiPath.Studio.Plugin.Workflow.Contracts.Services.IWorkflowDocument
    {
        string WorkflowId { get; }
    }
}
