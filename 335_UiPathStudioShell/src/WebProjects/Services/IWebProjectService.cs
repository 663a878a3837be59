/*
 * Contract that adds web project folder and file path lookup, saving, refreshing, loading,
 * persisting, applying file changes and unlinking by path to discovery, and raises
 * WebProjectChanged.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.App.Project;
using UiPath.Studio.Shell.WebProjects.Models;

namespace UiPath.Studio.Shell.WebProjects.Services;

public interface IWebProjectService: IWebProjectDiscoveryService
{
    event EventHandler<WebProjectChangedEventArgs> WebProjectChanged;

    string GetWebProjectFolder(string webProjectId);
    string GetWebProjectFilePath(string projectPath);

    Task<string> SaveAsync(string projectPath, StudioWebArgs studioWebArgs);
    Task RefreshAsync(WebProject webProject);
    WebProject LoadWebProject(string projectPath);
    void SaveWebProject(WebProject webProject);
    Task ApplyWebProjectFilesChangesAsync(WebProject webProject);
    void UnlinkWebProject(string projectPath);
}
