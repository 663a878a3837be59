/*
 * Replaces workflow invocations in the project's entry points and test cases with the compiled
 * activity from an installed library package, then optionally removes workflows the project no
 * longer needs. Each candidate that exists on disk and has no mocks is fetched through the base
 * class, refactored, saved if the refactoring reports a change, and closed. Deletion runs only
 * when requested and when at least one replacement was saved, and it receives the processed
 * candidates as workflows to keep, since they still exist and now call the library.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.IO;
using System.IO.Abstractions;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Testing.Contracts.Mocking;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shell.LocalizationResources;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary
{
    /// <inheritdoc cref="ExtractAsLibraryReplaceStrategyBase" />
    /// <inheritdoc cref="IExtractAsLibraryReplaceInvokesStrategy" />
    internal class ExtractAsLibraryReplaceInvokesStrategy : ExtractAsLibraryReplaceStrategyBase, IExtractAsLibraryReplaceInvokesStrategy
    {
        private readonly IProjectService _projectService;
        private readonly IProjectItemRefactoringsShellService _refactoringServiceProxy;
        private readonly IExtractAsLibraryDeleteWorkflowsService _deleteWorkflowsService;
        private readonly IMockingSettingsReader _mockingSettingsReader;

        private readonly IBusyService _busyService;
        private readonly IFileSystem _fileSystem;

        public ExtractAsLibraryReplaceInvokesStrategy(
            IProjectService projectService,
            IDocumentService documentService,
            IProjectItemRefactoringsShellService refactoringServiceProxy,
            IMockingSettingsReader mockingSettingsReader,
            IExtractAsLibraryDeleteWorkflowsService deleteWorkflowsService,
            IBusyService busyService,
            IFileSystem fileSystem)
            : base(documentService)
        {
            _projectService = projectService;
            _refactoringServiceProxy = refactoringServiceProxy;

            _mockingSettingsReader = mockingSettingsReader;
            _deleteWorkflowsService = deleteWorkflowsService;

            _busyService = busyService;
            _fileSystem = fileSystem;
        }

        /// <inheritdoc />
        public async Task Replace(string libraryProjectName, ProjectPackage installedPackage, bool deleteWorkflows)
        {
            // Declared outside the try so the list built before a failure in the loop still
            // reaches the deletion step below.
            List<string> workflows = null;
            // Set only after a changed document was saved; it gates deletion, so a run with no
            // replacements deletes nothing.
            var anyReplace = false;
            try
            {
                using (_busyService.Begin(strings.ExtractAsLibrary_ReplacingInvokesMessage))
                {
                    var sourceProject = _projectService.CurrentProject as IWorkflowProjectModel;
                    // The filtered list is both the work list here and, later, the set of paths
                    // the deletion service must not remove.
                    workflows = GetReplacingEntryPoints(sourceProject).Where(path => _fileSystem.File.Exists(path) && !_mockingSettingsReader.HasMocks(path)).ToList();

                    foreach (var workflowPath in workflows)
                    {
                        // A failure in one workflow is traced and the loop continues with the next
                        // file.
                        try
                        {
                            var document = await GetDocument(workflowPath);
                            if (document is null)
                            {
                                continue;
                            }

                            // The refactoring returns true only when it changed the workflow, so
                            // unchanged documents are never saved.
                            if (await _refactoringServiceProxy.ReplaceInvokeWithCompiledActivity((document as IWorkflowDocument).WorkflowId, libraryProjectName, installedPackage))
                            {
                                await _documentService.SaveAsync(document);
                                anyReplace = true;
                            }

                            // Every fetched document is closed afterwards, whether it was changed
                            // or not and whether it was already open before this call.
                            await _documentService.RequestClose(document);
                        }
                        catch (Exception ex)
                        {
                            ex.Trace();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Tracing here without rethrowing lets the deletion step still run with whatever
                // was replaced before the failure.
                ex.Trace(nameof(ExtractAsLibraryReplaceInvokesStrategy));
            }

            if (deleteWorkflows && anyReplace)
            {
                // Case-insensitive path comparison, so the same file written with different casing
                // is still recognised as one to keep.
                var replacedWorkflows = new HashSet<string>(PathComparer.OrdinalIgnoreCase);
                if (workflows != null)
                {
                    replacedWorkflows.AddRange(workflows);
                }

                await _deleteWorkflowsService.DeleteReplacedWorkflows(replacedWorkflows);
            }
        }
    }
}
