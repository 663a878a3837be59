/*
 * Shared helpers for the replace strategies: listing the project files whose invokes get replaced,
 * and getting a document for a path by reusing an open one or opening it from disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary
{
    /// <inheritdoc />
    internal class ExtractAsLibraryReplaceStrategyBase
    {
        protected readonly IDocumentService _documentService;
        public ExtractAsLibraryReplaceStrategyBase(IDocumentService documentService)
        {
            _documentService = documentService;
        }

        /// <summary>
        /// A lazy iterator that yields entry point paths first, then test case paths, each combined
        /// with the project directory; a null entry point list or null test case list contributes
        /// nothing, and a file that is both is yielded twice.
        /// </summary>
        protected static IEnumerable<string> GetReplacingEntryPoints(IWorkflowProjectModel workflowProject)
        {
            foreach (var entryPoint in workflowProject.InternalProject?.EntryPoints ?? Enumerable.Empty<UiPath.Project.ProjectData.EntryPoint>())
            {
                yield return Path.Combine(workflowProject.Directory, entryPoint.FilePath);
            }

            foreach (var testCase in workflowProject.GetAllFileInfo<UiPath.Project.ProjectData.Metadata.TestCaseFileInfo>() ?? Enumerable.Empty<UiPath.Project.ProjectData.Metadata.TestCaseFileInfo>())
            {
                yield return Path.Combine(workflowProject.Directory, testCase.FileName);
            }
        }

        /// <summary>
        /// Get the document associated with path from the document servce or open if it is not already opened
        /// </summary>
        /// <param name="documentPath">Path of the document to be opened</param>
        /// <returns><see cref="IDocument"/></returns>
        protected async Task<IDocument> GetDocument(string documentPath)
        {
            // A null or empty path returns null without looking at open documents.
            if (string.IsNullOrEmpty(documentPath))
            {
                return null;
            }

            // Checking the open documents first reuses an already open instance instead of opening
            // a second copy.
            var document = _documentService.Documents.FirstOrDefault(d => d.FilePath.IsPathEqual(documentPath));
            if (document is null)
            {
                try
                {
                    // An open failure is traced and reported as null, which callers treat as a
                    // file to skip.
                    document = await _documentService.OpenAsync(new OpenInformation { Path = documentPath });
                }
                catch (Exception ex)
                {
                    ex.Trace();
                    return null;
                }
            }

            return document;
        }
    }
}
