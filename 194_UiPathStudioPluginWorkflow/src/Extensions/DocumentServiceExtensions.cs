using System;
using System.IO;
using System.Linq;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Models;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Extensions
{
    /// <summary>
    /// Finds the open workflow documents that the debugger's records and the designer's contexts
    /// name: by the workflow file a track record was raised in, or by the workflow's id. Null when
    /// no open workflow matches.
    /// </summary>
    public static class DocumentServiceExtensions
    {
        public static IWorkflowDocument GetDocumentByTrackRecord(this IDocumentService documentService, ITrackRecord record) =>
            documentService.GetWorkflowDocumentByTrackRecord(record);

        public static IWorkflowDocument GetWorkflowDocumentByTrackRecord(this IDocumentService documentService, ITrackRecord record) =>
            documentService.GetWorkflowDocumentByFilePath(record?.WorkflowFilePath);

        /// <summary>The open workflow that the debugger's activity record was raised in.</summary>
        public static IWorkflowDocument GetWorkflowDocumentByTrackRecord(this IDocumentService documentService, ActivityRecord record) =>
            documentService.GetWorkflowDocumentByFilePath(record?.WorkflowFilePath);

        /// <summary>
        /// A path is matched whatever its case; a relative path matches the open document whose
        /// full path ends with it.
        /// </summary>
        public static IWorkflowDocument GetWorkflowDocumentByFilePath(this IDocumentService documentService, string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }

            var normalized = filePath.Replace('/', Path.DirectorySeparatorChar);
            return documentService.Documents
                .OfType<IWorkflowDocument>()
                .FirstOrDefault(d => !string.IsNullOrEmpty(d.FilePath) &&
                    (string.Equals(d.FilePath, normalized, StringComparison.OrdinalIgnoreCase) ||
                     (!Path.IsPathRooted(normalized) &&
                      d.FilePath.EndsWith(Path.DirectorySeparatorChar + normalized.TrimStart(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))));
        }

        public static IWorkflowDocument GetDocumentByWorkflowId(this IDocumentService documentService, string workflowId) =>
            workflowId == null
                ? null
                : documentService.Documents.OfType<IWorkflowDocument>().FirstOrDefault(d => d.WorkflowId == workflowId);
    }
}
