/*
 * Fetches a built project as a stream and downloads dependency assemblies into a project folder,
 * returning a collection of strings; SetProjectDetails sets the project storage to use.
 */
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.RemoteDebugging.Agent.Models;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public interface IStudioWebDownloadService
{
    Task<Stream> GetProjectBuildAsync(CancellationToken cancellationToken);

    Task<IReadOnlyCollection<string>> DownloadAssembliesAsync(string projectFolder,
        IReadOnlyCollection<ProjectDependency> dependencies,
        CancellationToken cancellationToken);

    void SetProjectDetails(ProjectStorage projectStorage);
}
