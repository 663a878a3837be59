using System;
using System.IO;
using System.Linq;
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

        /// <summary>
        /// A record's path is matched whatever its case; a relative path matches the open document
        /// whose full path ends with it.
        /// </summary>
        public static IWorkflowDocument GetWorkflowDocumentByTrackRecord(this IDocumentService documentService, ITrackRecord record)
        {
            var recordPath = record?.WorkflowFilePath;
            if (string.IsNullOrEmpty(recordPath))
            {
                return null;
            }

            var normalized = recordPath.Replace('/', Path.DirectorySeparatorChar);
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
