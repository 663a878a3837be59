/*
 * Navigation contract for the debugger. SelectAsync takes a highlight request and returns its
 * result, OpenDocumentAsync opens a workflow document by path, and ClearHighlightingAsync removes
 * highlighting from a document. The first two accept an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using IWorkflowDocument = UiPath.Studio.Plugin.Workflow.Services.Interfaces.IWorkflowDocument;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services
{
    internal interface IProjectContextNavigator
    {
        Task<WorkflowHighlightResult> SelectAsync(WorkflowHighlight highlight, CancellationToken ct = default);
        Task<IWorkflowDocument> OpenDocumentAsync(string path, CancellationToken ct = default);
        Task ClearHighlightingAsync(IWorkflowDocument document);
    }
}
