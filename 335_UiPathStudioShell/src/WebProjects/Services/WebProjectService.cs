/*
 * Links a local Studio project folder to a Studio Web project and keeps the two in step. SaveAsync
 * is the entry point: it loads or creates the WebProject record, then fetches the cloud snapshot
 * and the project zip through the web client. On a first download it extracts straight into the
 * project folder; otherwise it extracts into a temporary folder and copies from there. The record
 * is stored as JSON under ".local/WebProject.json", and every save, load or unlink raises
 * WebProjectChanged. OriginalFilesHash works as a flag: a fresh download clears it, and
 * ApplyWebProjectFilesChangesAsync fills it once to fix the baseline for change tracking.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Service.Api;
using UiPath.Shared;
using UiPath.Shared.Events;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.FileSystem;
using UiPath.Studio.App.FileSystem.Interfaces;
using UiPath.Studio.App.Project;
using UiPath.Studio.Shell.WebProjects.Models;
using UiPath.Studio.Shell.WebProjects.ViewModels;
using UiPath.Studio.Shell.WebProjects.Views;
using UiPath.Studio.Workflow.Shared.Project.Models;
using UiPath.Studio.Workflow.Shared.Project.Services;
using StuTargetFramework = UiPath.Shared.TargetFramework;

namespace UiPath.Studio.Shell.WebProjects.Services;

[Export(typeof(IWebProjectService))]
[Export(typeof(IWebProjectDiscoveryService))]
internal sealed class WebProjectService : IWebProjectService, IWebProjectDiscoveryService
{
    private readonly IStudioWebClientService _studioWebClientService;
    private readonly IProjectDesignSessionStorage _projectDesignSessionStorage;
    private readonly ICopyWebProjectService _copyWebProjectService;
    private readonly IWebProjectChangesTracker _webProjectChangesTracker;
    private readonly IFileSystemBackgroundEnumerator _fileSystemBackgroundEnumerator;
    private readonly IFileSystem _fileSystem;
    /// <summary>
    /// Omits null properties when the record is written; reading goes through JsonConvert with
    /// default settings.
    /// </summary>
    private readonly JsonSerializerSettings _jsonSettings = new() { NullValueHandling = NullValueHandling.Ignore };

    [ImportingConstructor]
    public WebProjectService(
        IStudioWebClientService studioWebClientService,
        IProjectDesignSessionStorage projectDesignSessionStorage,
        ICopyWebProjectService copyWebProjectService,
        IWebProjectChangesTracker webProjectChangesTracker,
        IFileSystemBackgroundEnumerator fileSystemBackgroundEnumerator,
        IFileSystem fileSystem)
    {
        _studioWebClientService = studioWebClientService;
        _projectDesignSessionStorage = projectDesignSessionStorage;
        _copyWebProjectService = copyWebProjectService;
        _webProjectChangesTracker = webProjectChangesTracker;
        _fileSystemBackgroundEnumerator = fileSystemBackgroundEnumerator;
        _fileSystem = fileSystem;
    }

    public event EventHandler<WebProjectChangedEventArgs> WebProjectChanged;

    public string GetWebProjectFolder(string webProjectId)
    {
        // Builds Documents\UiPath\StudioWebProjects\<id> and creates the parent folder on demand,
        // but not the project folder itself.
        var myDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        var userFolderPath = _fileSystem.Path.Combine(myDocumentsPath, "UiPath", "StudioWebProjects");

        if (!_fileSystem.Directory.Exists(userFolderPath))
        {
            _fileSystem.Directory.CreateDirectory(userFolderPath);
        }

        var webProjectFolder = _fileSystem.Path.Combine(userFolderPath, webProjectId);
        // The trailing separator makes the prefix test need a real child folder, so a sibling such
        // as "StudioWebProjectsX" does not pass.
        var fullUserFolderPath = _fileSystem.Path.GetFullPath(userFolderPath)
            .TrimEnd(_fileSystem.Path.DirectorySeparatorChar, _fileSystem.Path.AltDirectorySeparatorChar)
            + _fileSystem.Path.DirectorySeparatorChar;
        var fullWebProjectFolder = _fileSystem.Path.GetFullPath(webProjectFolder);
        // For example, id "abc" resolves under the parent and is accepted, while "..\x" resolves
        // beside it and throws. An empty id resolves to the parent without the trailing separator,
        // so it throws too.
        if (!fullWebProjectFolder.StartsWith(fullUserFolderPath, StringComparison.OrdinalIgnoreCase))
        {
            throw new ArgumentException($"Invalid web project id '{webProjectId}'.", nameof(webProjectId));
        }

        return webProjectFolder;
    }

    public bool IsWebProject(Studio.Contracts.IProject project)
    {
        // A null project or a project without a directory counts as not linked; otherwise only the
        // presence of the record file decides.
        var projectDirectory = project?.Directory;
        if (string.IsNullOrEmpty(projectDirectory))
        {
            return false;
        }

        var webProjectFilePath = GetWebProjectFilePath(projectDirectory);
        return _fileSystem.File.Exists(webProjectFilePath);
    }

    public void UnlinkWebProject(string projectPath)
    {
        if (string.IsNullOrEmpty(projectPath))
        {
            return;
        }

        var webProjectFilePath = GetWebProjectFilePath(projectPath);
        if (_fileSystem.File.Exists(webProjectFilePath))
        {
            _fileSystem.File.Delete(webProjectFilePath);
        }
        // The event is raised with a null WebProject even when no record file existed, so
        // listeners always see the unlinked state.
        WebProjectChanged?.SafeInvoke(this, new WebProjectChangedEventArgs { ProjectPath = projectPath, WebProject = null });
    }

    public async Task<string> SaveAsync(string projectPath, StudioWebArgs studioWebArgs)
    {
        // Null here means the record file is missing, unreadable or has no Snapshot; each of these
        // is handled as a new project.
        var webProject = LoadWebProject(projectPath);
        var isNewProject = webProject == null;

        // A new record starts with only the project id from the arguments, which is all
        // GetLatestAsync needs before the real snapshot replaces it.
        webProject ??= new WebProject { Snapshot = new ProjectDto { Id = studioWebArgs.ProjectId } };

        webProject.BaseUrl = _studioWebClientService.GetBaseUrl(studioWebArgs.ProjectUrl);
        webProject.LocalProjectPath = projectPath;
        webProject.SapContextTenantKey = studioWebArgs.SapContextTenantKey;

        // A new project is extracted directly into its folder. An existing one goes through
        // RefreshAsync, which stages the download in a temporary folder before copying.
        if (isNewProject)
        {
            await GetLatestAsync(projectPath, webProject);
        }
        else
        {
            await RefreshAsync(webProject);
        }
        // The design session is stored after the download so that it describes files that now
        // exist on disk.
        SaveProjectContext(projectPath, studioWebArgs);
        return GetMainXamlFilePath(projectPath);
    }

    private void SaveProjectContext(string projectPath, StudioWebArgs studioWebArgs)
    {
        // Without both a package name and a version there is nothing to hand over, so no session
        // is stored.
        if (string.IsNullOrEmpty(studioWebArgs.NewPackageName) || string.IsNullOrEmpty(studioWebArgs.NewPackageVersion))
        {
            return;
        }
        
        var projectDesignSession = new ProjectDesignSession
        {
            ProjectPath = projectPath,
            TargetFramework = studioWebArgs.ConvertToWindows ? StuTargetFramework.Windows : StuTargetFramework.Portable,
            NewPackages = { new UiPath.NuGet.Package(studioWebArgs.NewPackageName, studioWebArgs.NewPackageVersion) },
            SelectedFilePath = studioWebArgs.SelectedWorkflowRelativePath,
            AddedActivityFullyQualifiedName = studioWebArgs.AddedActivityFullyQualifiedName,
            InsertParentIdRef = studioWebArgs.InsertParentIdRef,
            InsertPositionIndex = studioWebArgs.InsertPositionIndex
        };
        _projectDesignSessionStorage.Set(projectDesignSession);
    }

    public async Task RefreshAsync(WebProject webProject)
    {
        // The temporary folder is always removed in the finally block, whether the download or the
        // copy fails.
        var tempPath = GetTemporaryDirectory();
        try
        {
            await GetLatestAsync(tempPath, webProject);
            await _copyWebProjectService.CopyDirectoryAsync(tempPath, webProject.LocalProjectPath, false);
        }
        finally
        {
            if (_fileSystem.Directory.Exists(tempPath))
            {
                _fileSystem.Directory.Delete(tempPath, true);
            }
        }
    }

    private async Task GetLatestAsync(string projectPath, WebProject webProject)
    {
        // The snapshot is fetched first, and then the download uses the record's BaseUrl and
        // ProjectId.
        webProject.Snapshot = await _studioWebClientService.GetProjectAsync(webProject);
        webProject.StudioWebFiles = await DownloadProjectAsync(projectPath, webProject);
        // Clearing the hash marks the record as freshly downloaded, which makes the next
        // ApplyWebProjectFilesChangesAsync call set a new baseline.
        webProject.OriginalFilesHash = null;

        // The project id is written into project.json inside projectPath, which is the temporary
        // folder during a refresh, so the copy step carries it along.
        UpdateProjectFile(projectPath, webProject.ProjectId);
        SaveWebProject(webProject);
    }

    public WebProject LoadWebProject(string projectPath)
    {
        try
        {
            var webProjectFilePath = GetWebProjectFilePath(projectPath);

            if (_fileSystem.File.Exists(webProjectFilePath))
            {
                var webProject = JsonConvert.DeserializeObject<WebProject>(_fileSystem.File.ReadAllText(webProjectFilePath));
                // The event is raised with whatever was deserialized, even a record without a
                // Snapshot, before LocalProjectPath is filled in.
                WebProjectChanged?.SafeInvoke(this, new WebProjectChangedEventArgs { ProjectPath = projectPath, WebProject = webProject});
                
                if (webProject?.Snapshot == null)
                {
                    return null;
                }

                // LocalProjectPath is overwritten with the folder the record was read from, so a
                // moved project folder still points to itself.
                webProject.LocalProjectPath = projectPath;
                return webProject;
            }

            WebProjectChanged?.SafeInvoke(this, new WebProjectChangedEventArgs { ProjectPath = projectPath, WebProject = null});
        }
        catch (Exception e)
        {
            // Read or parse failures are traced and turn into a null result, the same as having no
            // record.
            e.Trace();
        }

        return null;
    }

    public string GetWebProjectFilePath(string projectPath) 
        => _fileSystem.Path.Combine(projectPath, ".local", "WebProject.json");

    private async Task<IReadOnlyCollection<string>> DownloadProjectAsync(string projectPath, WebProject webProject)
    {
        var content = await _studioWebClientService.DownloadProjectAsync(webProject.BaseUrl, webProject.ProjectId);
        // A null download response gives an empty file list, so nothing is extracted.
        return content == null 
            ? new List<string>() 
            : await SaveProjectContentAsync(projectPath, content);
    }

    public async Task ApplyWebProjectFilesChangesAsync(WebProject webProject)
    {
        // A non-null hash means the baseline for this download has already been set, so the call
        // does nothing.
        if (webProject.OriginalFilesHash is not null)
        {
            return;
        }

        var localFiles = await _webProjectChangesTracker.GetFreshTrackedProjectFilesAsync();
        // StudioWebFiles holds zip entry names relative to the project; they are made absolute so
        // they can be compared with the tracked local files.
        var oldWebFiles = webProject.StudioWebFiles
            .Select(p => _fileSystem.Path.Combine(webProject.LocalProjectPath, p));

        await _copyWebProjectService.DeleteLocalOnlyFilesAsync(localFiles, oldWebFiles);
        // The hash and folder list are captured after the deletion, so the baseline matches what
        // remains on disk.
        webProject.OriginalFilesHash = _webProjectChangesTracker.ComputeWebFilesHash(webProject);
        webProject.OriginalFolders = await _webProjectChangesTracker.GetFreshTrackedProjectFoldersAsync();
        SaveWebProject(webProject);
    }

    public void SaveWebProject(WebProject webProject)
    {
        var webProjectFilePath = GetWebProjectFilePath(webProject.LocalProjectPath);
        var directory = _fileSystem.Path.GetDirectoryName(webProjectFilePath);
        if (!_fileSystem.Directory.Exists(directory))
        {
            _fileSystem.Directory.CreateDirectory(directory);
        }

        var data = JsonConvert.SerializeObject(webProject, _jsonSettings);
        _fileSystem.File.WriteAllText(webProjectFilePath, data);
        WebProjectChanged?.SafeInvoke(this, new WebProjectChangedEventArgs { ProjectPath = webProject.LocalProjectPath, WebProject = webProject });
    }

    private string GetTemporaryDirectory()
    {
        // The name is random and the folder is created right away, so RefreshAsync gets an empty
        // folder of its own.
        var path = _fileSystem.Path.Combine(_fileSystem.Path.GetTempPath(), _fileSystem.Path.GetRandomFileName());
        _fileSystem.Directory.CreateDirectory(path);
        return path;
    }

    private string GetMainXamlFilePath(string projectPath)
    {
        // Main.xaml is the fallback whenever project.json cannot be read, cannot be parsed or has
        // no usable "main" value.
        var mainFile = "Main.xaml";
        try
        {
            var projectJsonFilePath = _fileSystem.Path.Combine(projectPath, "project.json");
            mainFile = JObject.Parse(_fileSystem.File.ReadAllText(projectJsonFilePath))["main"].Value<string>();
        }
        catch (Exception e)
        {
            e.Trace();
        }

        return _fileSystem.Path.Combine(projectPath, mainFile);
    }

    private void UpdateProjectFile(string projectPath, string projectId)
    {
        try
        {
            var projectJsonFilePath = _fileSystem.Path.Combine(projectPath, "project.json");
            var projectJson = JObject.Parse(_fileSystem.File.ReadAllText(projectJsonFilePath));
            // This sets or replaces only the "projectId" property and rewrites the file; failures
            // are traced and the download still goes ahead.
            projectJson["projectId"] = projectId;
            _fileSystem.File.WriteAllText(projectJsonFilePath, projectJson.ToString());
        }
        catch (Exception e)
        {
            e.Trace();
        }
    }

    private async Task<IReadOnlyCollection<string>> SaveProjectContentAsync(string projectPath, HttpContent content)
    {
        var result = new List<string>();
        // The whole response is buffered in memory because ZipArchive needs a seekable stream to
        // read its entries.
        using var streamReader = new MemoryStream();
        await content.CopyToAsync(streamReader);
        using var csZipFile = new ZipArchive(streamReader);
        foreach (var entry in csZipFile.Entries)
        {
            var filePath = _fileSystem.Path.Combine(projectPath, entry.FullName);
            // Entries whose combined path falls outside projectPath are skipped.
            if (projectPath.IsPathBaseOf(filePath))
            {
                var directoryInfo = _fileSystem.FileInfo.FromFileName(filePath).Directory;
                if (!directoryInfo.Exists)
                {
                    directoryInfo.Create();
                }

                // An entry whose path equals its own parent directory, such as a folder entry
                // "Sub/", only needs its directory created and is not extracted as a file.
                if (!directoryInfo.FullName.IsPathEqual(filePath))
                {
                    try
                    {
                        // ExtractToFile without the overwrite flag throws when the file already
                        // exists. Such entries are traced and left out of the returned list.
                        entry.ExtractToFile(filePath);
                        result.Add(entry.FullName);
                    }
                    catch (Exception e)
                    {
                        e.Trace();
                    }
                }
            }
        }

        return result;
    }
}
