using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.FileSystem;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Persistance;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shell.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Testing.Contracts.Mocking;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary
{
    /// <inheritdoc cref="UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Interfaces.IExtractAsLibraryDeleteWorkflowsService" />
    internal class ExtractAsLibraryDeleteWorkflowsService : IExtractAsLibraryDeleteWorkflowsService
    {
        private readonly IFileSystem _fileSystem;
        private readonly IProjectService _projectService;
        private readonly IDocumentService _documentService;
        private readonly IFileOperationsStrategyRepository _fileOperationsStrategyRepository;
        private readonly IMockingSettingsReader _mockingSettingsReader;
        private readonly IDataBaseQueryService _dataBaseQueryService;
        private readonly IProjectUIService _projectUIService;
        private readonly IBusyService _busyService;

        public ExtractAsLibraryDeleteWorkflowsService(
            IFileSystem fileSystem,
            IProjectService projectService,
            IDocumentService documentService,
            IFileOperationsStrategyRepository fileOperationsStrategyRepository,
            IMockingSettingsReader mockingSettingsReader,
            IProjectUIService projectUIService,
            IDataBaseQueryService dataBaseQueryService,
            IBusyService busyService)
        {
            _fileSystem = fileSystem;
            _projectService = projectService;
            _documentService = documentService;
            _fileOperationsStrategyRepository = fileOperationsStrategyRepository;
            _mockingSettingsReader = mockingSettingsReader;
            _projectUIService = projectUIService;
            _dataBaseQueryService = dataBaseQueryService;
            _busyService = busyService;
        }

        /// <inheritdoc />
        public async Task DeleteReplacedWorkflows(ISet<string> ignoredWorkflows)
        {
            // Without a current project there is nothing to scan, so the ignore set is left
            // untouched and no refresh or busy indicator is shown.
            if (_projectService.CurrentProject == null)
            {
                return;
            }

            var sourceProject = _projectService.CurrentProject as IWorkflowProjectModel;
            using (_busyService.Begin(strings.ExtractAsLibrary_DeletingWorkflows))
            {
                // Every file registered in the project metadata is kept, on top of the caller's
                // replaced entry points, so only unregistered workflows are candidates for
                // deletion.
                ignoredWorkflows.AddRange(
                    sourceProject.GetAllFileInfo<ProjectFileInfo>().Select(p => Path.Combine(sourceProject.Directory, p.FileName)));

                var allInvokedWorkflows = new HashSet<string>(PathComparer.OrdinalIgnoreCase);

                // Mock source workflows are the roots of the reference walk; anything they invoke,
                // directly or transitively, must survive because the mocks still call it. If the
                // walk fails (already traced), nothing is known to be safe, so nothing is deleted.
                try
                {
                    await CollectInvokedWorkflows(
                        _mockingSettingsReader.GetMockSourcesPaths().Select(path => Path.Combine(sourceProject.Directory, path)).ToList(),
                        sourceProject.Directory,
                        allInvokedWorkflows);
                }
                catch (Exception)
                {
                    return;
                }

                // The ignore set is the caller's set and is mutated in place, so after this call
                // it also holds every transitively invoked workflow.
                ignoredWorkflows.AddRange(allInvokedWorkflows);

                // Hidden files are skipped so workflows the user cannot see in the project tree
                // are never removed.
                var workflowFiles = _fileSystem.Directory
                                               .EnumerateFilesSafe(sourceProject.Directory, "*.xaml", SearchOption.AllDirectories)
                                               .Select(p => _fileSystem.FileInfo.FromFileName(p)).Where(f => !f.Attributes.HasFlag(System.IO.FileAttributes.Hidden));

                foreach (var filePath in workflowFiles.Select(f => f.FullName))
                {
                    // Each file is handled in its own try so one failed delete or notification
                    // does not stop the remaining files from being processed.
                    try
                    {
                        // ignore mocked and waiting in library entry point
                        if (ignoredWorkflows.Contains(filePath) ||
                            _mockingSettingsReader.IsMock(filePath) ||
                            _mockingSettingsReader.HasMocks(filePath))
                        {
                            continue;
                        }

                        // Deletion goes through the strategy chosen for this path rather than the
                        // file system directly, so source-controlled or otherwise managed files
                        // are removed the way their strategy requires.
                        await _fileOperationsStrategyRepository.GetStrategy(filePath).DeleteAsync(filePath);
                        foreach (var fileSystemService in _projectService.EnumerateRegisteredServices<IFileSystemEventsService<IProjectItem>>())
                        {
                            // Registered file-system listeners are told about the removal after
                            // the file is gone, with no sender.
                            await fileSystemService.OnFileSystemDeleted(null, filePath);
                        }

                        // Editors are closed only after the delete succeeds; a failure above
                        // leaves the document open.
                        CloseOpenFiles(filePath);
                    }

                    catch (Exception ex)
                    {
                        ex.Trace();
                    }
                }

                // Folders emptied by the deletions are pruned, starting from the project's
                // subdirectories so the project root itself is never a candidate.
                _fileSystem.DeleteEmptyDirectories(_fileSystem.Directory.EnumerateDirectories(sourceProject.Directory));

                // Refresh runs once after all deletions so the project tree reflects the final
                // state.
                await RefreshProject();
            }
        }

        /// <summary>
        /// Checks the provided files for file references in the database.
        /// </summary>
        /// <param name="queriedFiles">Files to check for references</param>
        /// <param name="basePath">Base path of the project</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>Set of distinct referenced files</returns>
        private async Task<HashSet<string>> GetInvokedWorkflows(
            IReadOnlyCollection<string> queriedFiles,
            string basePath,
            CancellationToken token = default)
        {
            // Results use a case-insensitive path comparer so the same file reached through
            // differently cased references counts once.
            var results = new HashSet<string>(PathComparer.OrdinalIgnoreCase);

            try
            {
                // Results arrive in chunks through the callback; a query failure is traced and
                // rethrown so partial chunks are never treated as the complete set.
                await _dataBaseQueryService.Query<QueryReferencedFilesArgs, QueryReferencedFilesResult>(
                    new QueryReferencedFilesArgs { Workflows = queriedFiles },
                    new DataBaseServiceCallArgs<QueryReferencedFilesResult>
                    {
                        CancellationToken = token,
                        OnResultChunkReceived = batch => batch.ForEach(r => results.AddRange(ProcessQueryResult(r, basePath)))
                    });
            }
            catch (Exception ex)
            {
                ex.Trace();
                throw;
            }

            return results;
        }

        /// <summary>
        /// Recursively checks the provided files for their referenced files.
        /// </summary>
        /// <param name="queriedFiles">Files to check for references</param>
        /// <param name="basePath">Base path of the project</param>
        /// <param name="results">List to collect results</param>
        /// <param name="token">Cancellation token</param>
        private async Task CollectInvokedWorkflows(
            IReadOnlyCollection<string> queriedFiles,
            string basePath,
            ICollection<string> results,
            CancellationToken token = default)
        {
            // The walk stops when a round finds no new references. Each round queries only the
            // files newly found in the previous round, and already collected files are filtered
            // out, so a reference cycle ends once no new files appear.
            var invocationResults = await GetInvokedWorkflows(queriedFiles, basePath, token);
            var newResults = invocationResults.Where(r => !results.Contains(r)).ToList();
            if (newResults.Any())
            {
                results.AddRange(newResults);
                await CollectInvokedWorkflows(newResults, basePath, results, token);
            }
        }

        /// <summary>
        /// Extracts the file names from a <see cref="QueryReferencedFilesResult"/>.
        /// Also checks if the extracted file name exists in the file system.
        /// </summary>
        /// <param name="result">The quert result to process</param>
        /// <param name="basePath">Base path of the project</param>
        /// <returns>List of file paths</returns>
        private IEnumerable<string> ProcessQueryResult(QueryReferencedFilesResult result, string basePath)
        {
            // Referenced names are normalised to the platform separator before joining, and
            // references to files no longer on disk are dropped so they never feed the next round.
            return result.References.Select(fileRef => Path.Combine(basePath, fileRef.ReferencedFileName.EnforcePrimaryDirectorySeparator()))
                         .Where(path => _fileSystem.File.Exists(path));
        }

        /// <summary>
        /// Closes all open workflows for the given path.
        /// </summary>
        /// <param name="path">Path of the file</param>
        private void CloseOpenFiles(string path)
        {
            // The match also covers documents under the path when it is a directory; the list is
            // materialised first because closing documents changes the collection being
            // enumerated.
            foreach (var d in _documentService.Documents.Where(d => path.IsPathEqualOrBaseOf(d.FilePath)).ToList())
            {
                _documentService.RequestClose(d);
            }
        }

        /// <summary>
        /// Refreshes the project.
        /// </summary>
        private async Task RefreshProject()
        {
            // A failed refresh is only traced so it cannot undo or mask the deletions already
            // done.
            try
            {
                await _projectUIService.RefreshAsync();
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }
    }
}
