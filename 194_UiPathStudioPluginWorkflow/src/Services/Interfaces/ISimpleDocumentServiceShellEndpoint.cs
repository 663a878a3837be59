/*
 * Asynchronous calls that save all documents and return the active document id or a workflow's
 * document id.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface ISimpleDocumentServiceShellEndpoint
    {
        Task<bool> SaveAll();
        Task<string> GetActiveDocumentId();
        Task<string> GetDocumentIdByWorkflowPath(string workflowPath);
    }
}
