/*
 * Packs a local web project into an in-memory zip and sends it through the studio web client,
 * either in full or as a set of bulk-update operations. Both paths first save all open documents
 * and attach SAP entry-point schema JSON when an SAP endpoint is registered. They then store the
 * returned snapshot and fresh file hashes on the WebProject and persist it. XAML workflows are
 * rewritten by WorkflowXamlWebConveter before zipping, while other files are copied unchanged.
 * Full uploads name zip entries by project-relative path, and partial uploads name them by each
 * operation's ArchiveId.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.WebProject;
using UiPath.Studio.Contracts.Logs;
using UiPath.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Shell.WebProjects.Models;
using IProjectService = UiPath.Studio.Contracts.Desktop.IProjectService;

namespace UiPath.Studio.Shell.WebProjects.Services
{
    /// <summary>
    /// Service responsible for archiving studio web projects and uploading them through the studio web client.
    /// </summary>
    internal sealed class WebProjectUploadService : IWebProjectUploadService
    {
        private readonly WorkflowXamlWebConveter _xamlConverter;

        private readonly IStudioWebClientService _studioWebClientService;
        private readonly IWebProjectService _webProjectService;
        private readonly IWebProjectChangesTracker _webProjectChangesTracker;
        private readonly IDocumentService _documentService;
        private readonly IProjectService _projectService;
        private readonly IFileSystem _fileSystem;
        private readonly IOutputLoggerService _outputLoggerService;
        /// <summary>
        /// Prefix for every message this service writes to the output log.
        /// </summary>
        private const string Marker = "[WebProject]";

        public WebProjectUploadService(
            IStudioWebClientService studioWebClientService,
            IWebProjectService webProjectService,
            IWebProjectChangesTracker webProjectChangesTracker,
            IDocumentService documentService,
            IProjectService projectService,
            IFileSystem fileSystem,
            IOutputLoggerService outputLoggerService)
        {
            _studioWebClientService = studioWebClientService;
            _webProjectService = webProjectService;
            _webProjectChangesTracker = webProjectChangesTracker;
            _documentService = documentService;
            _projectService = projectService;
            _fileSystem = fileSystem;
            _outputLoggerService = outputLoggerService;

            _xamlConverter = new WorkflowXamlWebConveter();
        }

        public async Task<string> UploadAsync(WebProject webProject)
        {
            // The delegate receives the archive stream and the SAP schema JSON, and this overload
            // forwards both.
            return await UploadProject(webProject, (ms, entrypoints) => _studioWebClientService.UploadProjectAsync(webProject, entrypoints, ms));
        }

        public async Task UploadForSapAsync(WebProject webProject, SaveInCloudForSapArgs args)
        {
            // The SAP upload ignores the schema JSON and passes its own args instead. The project
            // id returned by UploadProject is discarded.
            await UploadProject(webProject, (ms, _) => _studioWebClientService.UploadProjectForSapAsync(webProject, ms, args));
        }

        public async Task<string> UploadPartialProject(WebProject webProject)
        {
            // Saving first makes the files on disk match the editors before they are diffed and
            // hashed.
            await _documentService.SaveAll();
            var updateOperations = await _webProjectChangesTracker.GetUpdateOperationsFromDifferences(webProject);
            // The stream is null when no operation adds or updates a file. It is still passed on,
            // and the using block accepts null.
            using (var projectArchiveStream = await ArchiveStudioWebFilesAsync(updateOperations))
            {
                var sapEntryPoints = await SaveSapEntryPoints();
                webProject.Snapshot = await _studioWebClientService.UploadPartialProjectAsync(webProject,
                    updateOperations, sapEntryPoints, projectArchiveStream);
                // Hashes are taken only after the upload returns, so a failed upload leaves the
                // previous baseline in place.
                webProject.OriginalFilesHash = _webProjectChangesTracker.GetProjectFilesHash();
                // The tracked file list becomes exactly the set of hashed files.
                webProject.StudioWebFiles = webProject.OriginalFilesHash.Keys;
                webProject.OriginalFolders = await _webProjectChangesTracker.GetFreshTrackedProjectFoldersAsync();
                _webProjectService.SaveWebProject(webProject);
                _outputLoggerService.Log(new LogEventArgs(DateTime.Now, $"{Marker} Upload partial project", UiPath.Models.LogLevel.Information));
                return webProject.ProjectId;
            }
        }

        private async Task<string> UploadProject(WebProject webProject, Func<MemoryStream,string, Task<ProjectDto>> upload)
        {
            await _documentService.SaveAll();

            // The fresh tracked file list decides what goes into the archive, and it becomes the
            // new StudioWebFiles.
            var studioWebFiles = await _webProjectChangesTracker.GetFreshTrackedProjectFilesAsync();
            using (var projectArchiveStream = await ArchiveProjectAsync(webProject.LocalProjectPath, studioWebFiles))
            {
                var sapEntryPoints = await SaveSapEntryPoints();
                webProject.Snapshot = await upload(projectArchiveStream, sapEntryPoints);

                webProject.StudioWebFiles = studioWebFiles;
                // StudioWebFiles is assigned before hashing, and ComputeWebFilesHash receives the
                // whole WebProject, including the new list.
                webProject.OriginalFilesHash = _webProjectChangesTracker.ComputeWebFilesHash(webProject);
                _webProjectService.SaveWebProject(webProject);

                return webProject.ProjectId;
            }
        }

        private async Task<string> SaveSapEntryPoints()
        {
            // Uses only the first registered SAP endpoint. When none is registered, or the project
            // has no entry points, null is returned and passed to the upload.
            if (_projectService.EnumerateRegisteredServices<ISapIntegrationShellEndpoint>().FirstOrDefault() is {} sapEndpoint)
            {
                var project = (_projectService.CurrentProject as IWorkflowProjectModel).InternalProject;
                // OfType<string> drops null file paths.
                var paths = project.EntryPoints?.Select(s => s.FilePath).OfType<string>().ToList();
                if (paths is not null)
                    return await sapEndpoint.GenerateSchemaJson(project.ProjectDirectory, paths);
            }

            return null;
        }

        private async Task<MemoryStream> ArchiveProjectAsync(string projectPath, IReadOnlyCollection<string> studioWebFiles)
        {
            var projectArchiveStream = new MemoryStream();

            // leaveOpen is true, so disposing the archive, which writes the zip's central
            // directory, leaves the memory stream usable.
            using (var archive = new ZipArchive(projectArchiveStream, ZipArchiveMode.Create, true))
            {
                foreach (var file in studioWebFiles)
                {
                    // Entry names are project-relative and use forward slashes, as zip entry names
                    // do.
                    string relativePath = file.GetPathRelativeTo(projectPath).Replace("\\", "/");
                    
                    if (IsWorkflowFile(file))
                    {
                        // Workflows are read as text and rewritten, while other files are copied
                        // byte for byte.
                        var convertedWorkflow = _xamlConverter.Convert(_fileSystem.File.ReadAllText(file));
                                    
                        using (var writer = new StreamWriter(archive.CreateEntry(relativePath).Open()))
                        {
                            writer.Write(convertedWorkflow);
                        }
                    }
                    else
                    {
                        try
                        {
                            archive.CreateEntryFromFile(file, relativePath);
                        }
                        catch (FileNotFoundException ex)
                        {
                            // Logs the message, whether the file now exists and, if it does, its
                            // attributes. It then rethrows, so the whole upload fails.
                            _outputLoggerService.Log(new LogEventArgs(DateTime.Now, $"{Marker} Exception adding {file}: {ex.Message}", UiPath.Models.LogLevel.Error));
                            var fileExists = File.Exists(file);
                            _outputLoggerService.Log(new LogEventArgs(DateTime.Now, $"{Marker} File exists: {fileExists}", UiPath.Models.LogLevel.Error));
                            if (fileExists)
                            {
                                var attributes = File.GetAttributes(file);
                                _outputLoggerService.Log(new LogEventArgs(DateTime.Now, $"{Marker} File attributes: {attributes}", UiPath.Models.LogLevel.Error));
                            }
                            throw;
                        }
                    }
                }
            }

            // Rewinds after the archive is disposed, so the upload reads the finished zip from its
            // start.
            await projectArchiveStream.FlushAsync();
            projectArchiveStream.Seek(0, SeekOrigin.Begin);
            return projectArchiveStream;
        }

        private async Task<MemoryStream> ArchiveStudioWebFilesAsync(List<ProjectBulkUpdateOperationDto> updateOperations)
        {
            // Returns null rather than an empty zip when no file content needs to be sent.
            if (!updateOperations.Any(op => op.IsFileAddedOrUpdated))
            {
                return null;
            }

            var archiveStream = new MemoryStream();
            using (var archive = new ZipArchive(archiveStream, ZipArchiveMode.Create, true))
            {
                foreach (var op in updateOperations.Where(op => op.IsFileAddedOrUpdated))
                {
                    if (IsWorkflowFile(op.LocalResourcePath))
                    {
                        var convertedWorkflow = _xamlConverter.Convert(_fileSystem.File.ReadAllText(op.LocalResourcePath));

                        // The entry is named by the operation's ArchiveId, not by its path.
                        using (var writer = new StreamWriter(archive.CreateEntry(op.ArchiveId).Open()))
                        {
                            writer.Write(convertedWorkflow);
                        }
                    }
                    else
                        archive.CreateEntryFromFile(op.LocalResourcePath, op.ArchiveId);
                }
            }
            await archiveStream.FlushAsync();
            archiveStream.Seek(0, SeekOrigin.Begin);

            return archiveStream;
        }

        private bool IsWorkflowFile(string file)
        {
            // Compares the extension case-insensitively, so '.XAML' also counts.
            return ".xaml".Equals(_fileSystem.Path.GetExtension(file), StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Handles conversions for workflow xamls. Removes PresentationFramework reference from the WorkflowXaml.
    /// </summary>
    internal sealed class WorkflowXamlWebConveter
    {
        private const string PresentationFrameworkReference = @"<AssemblyReference>PresentationFramework</AssemblyReference>";

        /// <summary>
        /// Null or empty input is returned unchanged. Otherwise only the first occurrence of the
        /// reference element is removed, and the pattern contains no regex metacharacters, so it
        /// matches literally.
        /// </summary>
        public string Convert(string workflowXaml)
        {
            if (string.IsNullOrEmpty(workflowXaml))
                return workflowXaml;

            var presentationFrameworkReferenceRegex = new System.Text.RegularExpressions.Regex(PresentationFrameworkReference);
            return presentationFrameworkReferenceRegex.Replace(workflowXaml, string.Empty, 1);
        }
    }
}
