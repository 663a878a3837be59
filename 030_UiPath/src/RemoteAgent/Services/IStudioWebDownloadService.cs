/*
 * Gets Studio Web project content: the project archive and project build as streams, and
 * dependency assemblies downloaded into a project folder. Setup and SetProjectDetails supply the
 * options and project storage; the packager setup service calls both before
 * GetProjectArchiveAsync.
 */
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.RemoteDebugging.Agent.Models;
using SignalrOptions = UiPath.Executor.Debugger.Client.SignalR.Models.SignalrDebugOptions;
using UiPath.RemoteAgent.Models;

namespace UiPath.RemoteAgent.Services;

public interface IStudioWebDownloadService
{
    void Setup(SignalrOptions options, IStudioWebOptions studioWebOptions);

    Task<Stream> GetProjectArchiveAsync(CancellationToken cancellationToken);

    Task<Stream> GetProjectBuildAsync(CancellationToken cancellationToken);

    Task<IReadOnlyCollection<string>> DownloadAssembliesAsync(string projectFolder, IReadOnlyCollection<ProjectDependency> dependencies, CancellationToken cancellationToken);
    void SetProjectDetails(ProjectStorage projectStorage);
}
