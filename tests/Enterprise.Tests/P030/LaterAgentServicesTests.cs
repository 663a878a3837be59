using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.RemoteAgent.Models;
using UiPath.RemoteAgent.Packager.Models;
using UiPath.RemoteAgent.Packager.Services;
using UiPath.RemoteAgent.Services;
using UiPath.RemoteDebugging.Agent.Models;
using UiPath.RemoteDebugging.Agent.Services;
using Xunit;

namespace Enterprise.Tests.P030;

/// <summary>
/// The later agent's registry, for the modes that the program's own registry also serves, and the
/// packager's project setup (the project archive from the web backend, extracted to a new folder).
/// </summary>
public class LaterAgentServicesTests
{
    [Fact]
    public void The_later_registry_builds_the_tcp_and_signalr_agents_from_the_program_classes()
    {
        var (tcp, _) = UiPath.RemoteAgent.ServiceRegistry.RegisterServices(AgentType.ExecutorTcp);
        Assert.NotNull(tcp.GetRequiredService<UiPath.RemoteDebugging.Agent.Tcp.TcpAgent>());

        var (signalr, _) = UiPath.RemoteAgent.ServiceRegistry.RegisterServices(AgentType.ExecutorSignalR, new SignalrDebugOptions());
        Assert.NotNull(signalr.GetRequiredService<UiPath.RemoteDebugging.Agent.SignalR.SignalrAgent>());
        Assert.IsType<ProjectSetupService>(signalr.GetRequiredService<IProjectSetupService>());
    }

    private sealed class Downloads : IStudioWebDownloadService
    {
        public readonly List<string> Calls = new();

        public void Setup(SignalrDebugOptions options, IStudioWebOptions studioWebOptions) =>
            Calls.Add($"setup {options.MasterJobId} {studioWebOptions.BackendUrl}");

        public void SetProjectDetails(ProjectStorage projectStorage) => Calls.Add("project " + projectStorage.ProjectId);

        public Task<Stream> GetProjectArchiveAsync(CancellationToken cancellationToken)
        {
            var archive = new MemoryStream();
            using (var zip = new ZipArchive(archive, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(zip.CreateEntry("Main.xaml").Open()))
            {
                writer.Write("<Activity />");
            }
            archive.Position = 0;
            return Task.FromResult<Stream>(archive);
        }

        public Task<Stream> GetProjectBuildAsync(CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<IReadOnlyCollection<string>> DownloadAssembliesAsync(string projectFolder, IReadOnlyCollection<ProjectDependency> dependencies, CancellationToken cancellationToken) =>
            throw new NotSupportedException();
    }

    private sealed class Logger : IExecutorLogger
    {
        public readonly List<string> Lines = new();

        public Task LogAsync(LogReceivedArgs log)
        {
            Lines.Add(log.Message);
            return Task.CompletedTask;
        }
    }

    [Fact]
    public async Task The_packager_setup_downloads_the_job_project_into_a_new_folder_and_cleans_it_up()
    {
        var downloads = new Downloads();
        var logger = new Logger();
        var storage = new LocalProjectStorageService(new ZipService());
        var setup = new PackagerWebProjectSetupService(downloads, null, storage, logger, null);
        var jobId = Guid.NewGuid();

        setup.SetOptions(new PackagerOptions { MasterJobId = jobId, BackendUrl = "http://backend" });
        await setup.SetupAsync(new StartPackagerOptions { ProjectStorage = new ProjectStorage { ProjectId = "p1" } });

        Assert.Equal(new[] { $"setup {jobId} http://backend", "project p1" }, downloads.Calls);
        Assert.Equal("<Activity />", File.ReadAllText(Path.Combine(storage.LocalProjectFolder, "Main.xaml")));
        Assert.Contains("Downloading project to " + storage.LocalProjectFolder, logger.Lines);

        setup.Cleanup();
        Assert.False(Directory.Exists(storage.LocalProjectFolder));
    }
}
