using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.RemoteAgent.Packager.Models;
using UiPath.RemoteAgent.Packager.Services;
using UiPath.Service.Api;
using Xunit;

namespace Enterprise.Tests.P030;

/// <summary>
/// A packaging job as the registry joins it: the server's hub and the web backend are served on
/// loopback, the robot service (the server's address, the tokens) is played by the test; the peer
/// starts the job over the hub, the project comes from the backend, the packing program packs that
/// copy (removed as the job ends) and publishes, and the result goes back over the hub and out as the
/// job's code.
/// </summary>
public class PackagingJobTests
{
    public class PeerHub(Channel<(string Name, string Json)> commands) : Hub
    {
        public Task SendCommand(string name, string json) => commands.Writer.WriteAsync((name, json)).AsTask();
    }

    [Fact]
    public async Task A_job_started_by_the_peer_packs_the_downloaded_project_and_reports_over_the_hub()
    {
        var commands = Channel.CreateUnbounded<(string Name, string Json)>();
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Services.AddSignalR();
        builder.Services.AddSingleton(commands);
        var server = builder.Build();
        server.MapHub<PeerHub>("/signalr/debug");
        var archive = new MemoryStream();
        using (var zip = new ZipArchive(archive, ZipArchiveMode.Create, true))
        using (var writer = new StreamWriter(zip.CreateEntry("project.json").Open()))
        {
            writer.Write("{\"name\":\"Invoices\"}");
        }
        server.MapGet("/api/Project/p1/Archive", () => Results.Bytes(archive.ToArray()));
        await server.StartAsync();
        try
        {
            var url = server.Urls.First();
            var options = new PackagerOptions { Command = "Pack", ProjectId = "p1", SessionId = "s1", SupportedProtocolVersions = ["1.0"], BackendUrl = url, MasterJobId = Guid.NewGuid() };
            var services = UiPath.RemoteAgent.ServiceRegistry.RegisterPackagerServices(options).services;
            object Robot(Castle.DynamicProxy.IInvocation call) => call.Method.Name switch
            {
                "GetOrchestratorUrl" => Task.FromResult(url),
                "GetAccessToken" => Task.FromResult("token"),
                _ => throw new NotSupportedException(call.Method.Name),
            };
            services.AddSingleton(P007.Proxy.Of<ISettingsOperations>(Robot)).AddSingleton(P007.Proxy.Of<IStudioAgentOperations>(Robot));
            var provider = services.BuildServiceProvider();
            PackagerExecutorIpcProxyTests.WritePackingProgram();
            var packer = new PackagerExecutorIpcProxyTests.Packer();
            var packingHost = PackagerExecutorIpcProxyTests.ServeOnItsPipe(provider.GetRequiredService<PackagerExecutorIpcProxy>(), packer);

            var job = provider.GetRequiredService<PackagerCommandHandler>().ExecuteAsync();
            Assert.Equal("Alive", (await commands.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(30))).Name);
            var start = new { Id = 7, Argument1 = new StartPackagerOptions { ProjectStorage = new ProjectStorage { ProjectId = "p1" }, ProjectLocation = "/projects/Invoices", OutputFolder = "/out", PackageVersion = new Version(1, 0, 1), ShouldPublish = true, Culture = "en", RobotLogLevel = "Info" } };
            await server.Services.GetRequiredService<IHubContext<PeerHub>>().Clients.All.SendAsync("Start", JsonConvert.SerializeObject(start));

            JObject completed = null;
            var sent = new System.Collections.Generic.List<string>();
            var logs = new System.Collections.Generic.List<string>();
            while (completed == null)
            {
                var (name, json) = await commands.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(60));
                sent.Add(name);
                if (name == "SetLogMessage")
                    logs.Add((string)JObject.Parse(json)["Argument1"]["Message"]);
                completed = name == "SetExecutionCompleted" ? JObject.Parse(json) : null;
            }

            Assert.Equal(0, await job.WaitAsync(TimeSpan.FromSeconds(30)));
            Assert.Equal(new[] { "Start", "SetExecutionStarted" }, sent.Where(n => n != "SetLogMessage").Take(2));
            Assert.Equal(0, (int)completed["Argument1"]["ErrorCode"]);
            Assert.Contains(UiPath.RemoteDebugging.Agent.LocalizationResources.strings.Agent_ProjectDownloaded, logs);
            // The downloaded copy is packed, not the peer's folder, and it is gone once the job ends.
            var downloaded = logs.Single(l => l.StartsWith("Downloading project to ")).Substring("Downloading project to ".Length);
            Assert.Equal(new[] { $"pack {downloaded} 1.0.1", "publish Invoices" }, packer.Calls.Take(2));
            Assert.False(Directory.Exists(downloaded));
            packingHost()?.Dispose();
        }
        finally
        {
            await server.StopAsync();
        }
    }
}
