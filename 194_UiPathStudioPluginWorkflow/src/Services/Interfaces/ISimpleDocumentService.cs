using System;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// Tracks documents: the active document, saving all of them, and finding a document id from a
    /// workflow path.
    /// </summary>
    public interface ISimpleDocumentService
    {
        event EventHandler<string> ActiveDocumentChanged;
        string GetActiveDocumentId();
        Task<bool> SaveAll();
        Task<string> GetDocumentIdByWorkflowPath(string workflowPath);
        IWorkflowDesigner GetActiveDesigner();
        Task<IWorkflowDesigner> GetDesignerByWorkflowPath(string workflowPath);
        Task SaveDocument(string filePath);

        /// <summary>Opens the file in the shell (read-only when asked); false when it could not be opened.</summary>
        Task<bool> TryOpenAsync(string filePath, bool readOnly);
    }
}
