/*
 * Replaces workflows invoked from the project's replacing entry points with compiled activities
 * from an installed library package, then can delete the replaced files. Replace gathers the entry
 * points that exist on disk and passes them to GetInvokedWorkflows, which queries the database
 * service for referenced files and filters each result chunk through ProcessQueryResult. Each
 * workflow found is opened, rewritten by the refactoring service, saved on success and closed. A
 * failing workflow is traced and skipped. Deletion runs only when requested and at least one
 * replace succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shell.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Testing.Contracts.Mocking;
using UiPath.Studio.Shared.Utilities;
using UiPath.Studio.Workflow.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary;

internal class ExtractAsLibraryReplaceWorkflowsStrategy : ExtractAsLibraryReplaceStrategyBase, IExtractAsLibraryReplaceWorkflowsStrategy
{
    private readonly IProjectService _projectService;
    private readonly IProjectItemRefactoringsShellService _refactoringServiceProxy;
    private readonly IDataBaseQueryService _dataBaseQueryService;
    private readonly IMockingSettingsReader _mockingSettingsReader;
    private readonly IBusyService _busyService;
    private readonly IExtractAsLibraryDeleteWorkflowsService _deleteWorkflowsService;
    private readonly System.IO.Abstractions.IFileSystem _fileSystem;

    public ExtractAsLibraryReplaceWorkflowsStrategy(
        IProjectService projectService,
        IDocumentService documentService,
        IProjectItemRefactoringsShellService refactoringServiceProxy,
        IDataBaseQueryService dataBaseQueryService,
        IMockingSettingsReader mockingSettingsReader,
        IExtractAsLibraryDeleteWorkflowsService deleteWorkflowsService,
        IBusyService busyService,
        System.IO.Abstractions.IFileSystem fileSystem)
        : base(documentService)
    {
        _projectService = projectService;
        _refactoringServiceProxy = refactoringServiceProxy;
        _dataBaseQueryService = dataBaseQueryService;
        _mockingSettingsReader = mockingSettingsReader;
        _deleteWorkflowsService = deleteWorkflowsService;
        _busyService = busyService;
        _fileSystem = fileSystem;
    }

    public async Task Replace(string libraryProjectName, ProjectPackage installedPackage, bool deleteWorkflows)
    {
        // These are declared outside the try so the deletion step can still use whatever was
        // gathered before a failure; null means that step never ran.
        var queriedFiles = default(List<string>);
        var workflowsToBeUpdated = default(IEnumerable<string>);
        var anyReplace = false;
        try
        {
            using (_busyService.Begin(strings.ExtractAsLibrary_ReplacingWorkflowsMessage))
            {
                // If the current project is not an IWorkflowProjectModel this is null, and the
                // later Directory access throws into the outer catch, leaving anyReplace false so
                // nothing is deleted.
                var workflowProject = _projectService.CurrentProject as IWorkflowProjectModel;
                // Entry points missing on disk are dropped here, so neither the reference query
                // nor the deletion set includes them.
                queriedFiles = GetReplacingEntryPoints(workflowProject)
                    .Where(path => _fileSystem.File.Exists(path))
                    .ToList();
                workflowsToBeUpdated = await GetInvokedWorkflows(queriedFiles, workflowProject.Directory);

                foreach (var workflowFilePath in workflowsToBeUpdated)
                {
                    try
                    {
                        // A workflow that yields no document is skipped rather than treated as an
                        // error.
                        var document = await GetDocument(workflowFilePath);
                        if (document is null)
                        {
                            continue;
                        }

                        // The path is made relative to the project directory, so the computed
                        // namespace and class name depend only on the workflow's location inside
                        // the project.
                        var relativeWorkflowPath = document.FilePath.MakeRelative(workflowProject.Directory);
                        var typeFullName = $"{GenerateClassUtils.ComputeNamespace(relativeWorkflowPath, libraryProjectName)}.{GenerateClassUtils.ComputeClassName(relativeWorkflowPath)}";
                        var replaceSucceeded = await _refactoringServiceProxy.ReplaceWorkflowWithCompiledActivity((document as IWorkflowDocument).WorkflowId, typeFullName, installedPackage);
                        if (replaceSucceeded)
                        {
                            // Only successful replacements are saved and set anyReplace, which is
                            // the flag that allows deletion later.
                            await _documentService.SaveAsync(document);
                            anyReplace = true;
                        }

                        // The document is closed whether or not the replace succeeded.
                        await _documentService.RequestClose(document);
                    }
                    catch (Exception ex)
                    {
                        // If SaveAsync throws, anyReplace stays unchanged for this workflow. If
                        // only RequestClose throws, the replace has already been counted.
                        ex.Trace();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ex.Trace(nameof(ExtractAsLibraryReplaceWorkflowsStrategy));
        }

        // The deletion set holds the entry points and every workflow returned by the query,
        // whether or not that workflow's own replace succeeded.
        if (deleteWorkflows && anyReplace)
        {
            var workflowsToDelete = new HashSet<string>(PathComparer.OrdinalIgnoreCase);
            if (queriedFiles != null)
            {
                workflowsToDelete.AddRange(queriedFiles);
            }

            if (workflowsToBeUpdated != null)
            {
                workflowsToDelete.AddRange(workflowsToBeUpdated);
            }

            await _deleteWorkflowsService.DeleteReplacedWorkflows(workflowsToDelete);
        }
    }

    /// <summary>
    /// Results are collected inside the chunk callback. If the query throws, the chunks received
    /// before the failure are still returned. Replace passes no token, so the query cannot be
    /// cancelled from there.
    /// </summary>
    private async Task<HashSet<string>> GetInvokedWorkflows(IReadOnlyCollection<string> queriedFiles, string basePath, CancellationToken token = default)
    {
        var results = new HashSet<string>(PathComparer.OrdinalIgnoreCase);

        try
        {
            await _dataBaseQueryService.Query<QueryReferencedFilesArgs, QueryReferencedFilesResult>(
                new QueryReferencedFilesArgs { Workflows = queriedFiles },
                new DataBaseServiceCallArgs<QueryReferencedFilesResult>
                {
                    CancellationToken = token,
                    OnResultChunkReceived = batch =>
                        batch.ForEach(r =>
                            results.AddRange(ProcessQueryResult(r, queriedFiles, basePath)))
                });
        }
        catch (Exception ex)
        {
            ex.Trace();
        }

        return results;
    }

    /// <summary>
    /// Referenced names are resolved against the project directory. For example, basePath C:\Proj
    /// with reference Flows\A.xaml gives C:\Proj\Flows\A.xaml. Candidates are dropped if they are a
    /// queried entry point, are a mock, have mocks, or are missing on disk. The sequence is lazy
    /// and is evaluated when AddRange consumes it in the callback.
    /// </summary>
    private IEnumerable<string> ProcessQueryResult(QueryReferencedFilesResult result, IReadOnlyCollection<string> queriedFiles, string basePath)
        => result.References
            .Select(fileRef => System.IO.Path.Combine(basePath, fileRef.ReferencedFileName.EnforcePrimaryDirectorySeparator()))
            .Where(p => !queriedFiles.Contains(p, PathComparer.OrdinalIgnoreCase) && !_mockingSettingsReader.IsMock(p) && !_mockingSettingsReader.HasMocks(p) && _fileSystem.File.Exists(p));
}
