/*
 * Copies a project's folder to a new location and makes the copy a project with chosen properties,
 * or replaces the open project with one from another folder. CopyProjectTo saves all open
 * documents first. CopyProject then runs SaveAs, LoadProject, ApplyProperties and the repository
 * save in that order, and each step works on the folder the one before wrote. SaveAs refuses an
 * existing destination, copies on a worker thread, clears read-only flags and deletes a partial
 * copy on failure. CloseCurrentThenOpenProjectFrom opens a project only after the current one has
 * closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Studio.App.FileSystem;
using UiPath.Studio.Contracts;
using UiPath.Studio.App.Desktop.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Shared;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Services.Interfaces;


namespace UiPath.Studio.Shell.Services;

/// <summary>
/// Values written onto the copied project after it is loaded; Folder is the destination directory
/// the copy goes into.
/// </summary>
public sealed class SaveAsProperties
{
    public string Name { get; set; }
    public string Folder { get; set; }
    public string Description { get; set; }
    public bool IsTemplate { get; set; }
}

public sealed class CurrentProjectOperationsService : ICurrentProjectOperationsService
{
    private readonly IWorkflowProjectRepository _workflowProjectRepository;
    private readonly IDocumentService _documentService;
    private readonly IFileSystem _fileSystem;
    /// <summary>
    /// Invoked inside CloseCurrentThenOpenProjectFrom, so the service is obtained on each call
    /// instead of at construction.
    /// </summary>
    private readonly Func<IOpenCloseCommandsService> _openCloseCommandsService;

    public CurrentProjectOperationsService(
        IWorkflowProjectRepository workflowProjectRepository,
        IDocumentService documentService,
        IFileSystem fileSystem,
        Func<IOpenCloseCommandsService> openCloseCommandsServiceFunc)
    {
        _workflowProjectRepository = workflowProjectRepository;
        _documentService = documentService;
        _fileSystem = fileSystem;
        _openCloseCommandsService = openCloseCommandsServiceFunc;
    }

    public async Task CopyProjectTo(IProject project, string destinationPath)
    {
        // Writes pending edits to disk first, because the copy below reads the project directory
        // from disk.
        await _documentService.SaveAll();

        // The copy keeps the source's display name, description and template flag.
        await CopyProject(project, new SaveAsProperties
        {
            Description = project.Description,
            Folder = destinationPath,
            Name = project.DisplayName,
            IsTemplate = project.IsTemplate
        });
    }

    public async Task<IWorkflowProjectModel> CloseCurrentThenOpenProjectFrom(string projectPath)
    {
        var projectFilePath = _fileSystem.Path.Combine(projectPath, "project.json");
        var openCloseCommandsService = _openCloseCommandsService();

        // A false result means the close did not happen, so nothing is opened and null is
        // returned.
        if (!await openCloseCommandsService.TryCloseCurrentProject())
        {
            // project closing cancelled
            return null;
        }

        await openCloseCommandsService.OpenProjectFromPath(projectFilePath);

        // The as-cast gives null when the opened project is not a workflow project model.
        return openCloseCommandsService.GetOpenedProject() as IWorkflowProjectModel;
    }

    private async Task<IWorkflowProject> CopyProject(IProject source, SaveAsProperties saveAsProperties)
    {
        await SaveAs(source, saveAsProperties.Folder);
        var saveAsProject = await LoadProject(saveAsProperties.Folder, _workflowProjectRepository);
        ApplyProperties(saveAsProject, saveAsProperties);
        _workflowProjectRepository.Save(saveAsProject);
        return saveAsProject;
    }

    private async Task SaveAs(IProject source, string destinationDir)
    {
        var sourceDir = source.Directory;
        // This throw comes before the try block, so an existing folder is never handed to
        // TryDeleteFolderOnError.
        if (_fileSystem.Directory.Exists(destinationDir))
        {
            throw new RecoverableException(string.Format(ExceptionMessages.SaveAs_FolderAlreadyExists, source.DisplayName));
        }

        try
        {
            await Task.Run(() =>
            {
                _fileSystem.DirectoryCopy(sourceDir, destinationDir, FilterDirectoriesToCopy, IsHiddenFileOrFolder);
                // Removes read-only flags copied from the source, so the repository save can write
                // into the copy.
                _fileSystem.DirectoryInfo.FromDirectoryName(destinationDir).ClearFlagRecursively(FileAttributes.ReadOnly);
            });
        }
        catch (Exception ex)
        {
            ex.Trace();
            // Deletes the partly written destination; the caught exception becomes the inner
            // exception of the rethrown one.
            TryDeleteFolderOnError(destinationDir);
            var newMessage = string.Format(ExceptionMessages.ProjectSaveAsFailed, destinationDir);
            throw new RecoverableException(newMessage, exception: ex);
        }
    }

    private static async Task<IWorkflowProject> LoadProject(string projectDir, IWorkflowProjectRepository repo)
    {
        // If no project file is found in the copied folder, this throws instead of continuing.
        var projectFile = repo.LookupProjectFile(projectDir) ?? throw new InvalidOperationException("Export as template: unexpected project lookup failure");
        var readResult = await repo.Read(projectFile, new Dictionary<string, string>());
        return readResult.Project;
    }

    private static void ApplyProperties(IWorkflowProject newProject, SaveAsProperties saveAsProperties)
    {
        newProject.Name = saveAsProperties.Name;
        newProject.Description = saveAsProperties.Description;
        newProject.IsTemplate = saveAsProperties.IsTemplate;
    }

    internal static bool FilterDirectoriesToCopy(DirectoryInfoBase directoryInfo)
    {
        // True for hidden directories and for any directory named ".local" in any letter case,
        // such as ".LOCAL".
        return IsHiddenFileOrFolder(directoryInfo) || directoryInfo.Name.Equals(".local", StringComparison.InvariantCultureIgnoreCase);
    }

    internal static bool IsHiddenFileOrFolder(FileSystemInfoBase fileSystemInfo)
    {
        return fileSystemInfo.Attributes.HasFlag(FileAttributes.Hidden);
    }

    private void TryDeleteFolderOnError(string directory)
    {
        // Exceptions from the delete are only traced, so the copy failure stays the one the caller
        // sees.
        try
        {
            _fileSystem.Directory.Delete(directory, true);
        }
        catch (Exception ex)
        {
            ex.Trace("Save project as: delete destination on error");
        }
    }
}
