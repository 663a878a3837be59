using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using UiPath.ProjectPackager.IpcContracts;
using UiPath.ProjectPackager.IpcContracts.Common;
using UiPath.ProjectPackager.IpcContracts.Publish;
using UiPath.RemoteAgent.Analytics;
using UiPath.RemoteAgent.Packager.Models;
using UiPath.RemoteAgent.Packager.Services;
using Xunit;

namespace Enterprise.Tests.P030;

/// <summary>
/// The packing proxy starts the packing program (here a script that only exits, placed where the
/// agent looks for it) and drives the packing process over its pipe, which the test serves with
/// the contract's calls.
/// </summary>
public class PackagerExecutorIpcProxyTests
{
    internal sealed class Packer : IPackagerIpcService
    {
        public List<AnalyzeIpcMessage> AnalyzerMessages { get; init; } = new();
        public ConcurrentQueue<string> Calls { get; } = new();

        public Task<bool> Handshake(UiPath.CoreIpc.Message<HandshakeArgs> message) => Task.FromResult(true);

        public Task<AnalyzeProjectIpcResult> AnalyzeProject(AnalyzeProjectIpcArgs args, CancellationToken ct = default)
        {
            Calls.Enqueue("analyze " + args.ProjectLocation);
            return Task.FromResult(new AnalyzeProjectIpcResult(true, AnalyzerMessages));
        }

        public Task<PackProjectIpcResult> PackProject(PackProjectIpcArgs args, CancellationToken ct = default)
        {
            Calls.Enqueue($"pack {args.ProjectFolder} {args.PackageVersion}");
            return Task.FromResult(new PackProjectIpcResult(0, new List<IpcNugetPackage> { new("Invoices", args.PackageVersion.ToString(), "/out/Invoices.nupkg") }));
        }

        public Task<PublishIpcResult> PublishProject(PublishProjectIpcArgs args, CancellationToken ct = default)
        {
            Calls.Enqueue("publish " + string.Join(",", args.Packages.Select(p => p.PackageId)));
            return Task.FromResult(new PublishIpcResult(true, args.Packages.ToList()));
        }

        public Task Shutdown()
        {
            Calls.Enqueue("shutdown");
            return Task.CompletedTask;
        }
    }

    /// <summary>The packing program where the agent looks for it: a script that only exits.</summary>
    internal static void WritePackingProgram()
    {
        var program = Path.Combine(AppContext.BaseDirectory, "UiPath.Studio.ProjectPackager");
        if (!File.Exists(program))
        {
            File.WriteAllText(program, "#!/bin/sh\nexit 0\n");
            File.SetUnixFileMode(program, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }
    }

    /// <summary>Serves the packer on the pipe that the proxy tells the packing program; gives the host once it runs.</summary>
    internal static Func<ServiceHost> ServeOnItsPipe(PackagerExecutorIpcProxy proxy, Packer packer)
    {
        ServiceHost host = null;
        proxy.LogReceived += (_, n) =>
        {
            var endpoint = Regex.Match(n.Argument.Message, "--endpoint (\\S+)");
            if (endpoint.Success && host == null)
            {
                host = new ServiceHostBuilder(null).UseNamedPipes(new NamedPipeSettings(endpoint.Groups[1].Value))
                    .AddEndpoint(new EndpointSettings(typeof(IPackagerIpcService), packer)).Build();
                _ = host.RunAsync();
            }
            return Task.CompletedTask;
        };
        return () => host;
    }

    private static async Task<PackJobResult> Pack(Packer packer)
    {
        WritePackingProgram();
        var proxy = new PackagerExecutorIpcProxy(new GovernancePolicyService(), new AnalyticsProvider(new AnalyticsContextProvider()), new FileSystem());
        var host = ServeOnItsPipe(proxy, packer);
        var completed = new TaskCompletionSource<PackJobResult>();
        proxy.ExecutionCompleted += (_, n) => { completed.TrySetResult(n.Argument); return Task.CompletedTask; };

        var options = new StartPackagerOptions
        {
            ProjectLocation = "/projects/Invoices", OutputFolder = "/out", PackageVersion = new Version(1, 2, 3),
            ShouldAnalyze = true, ShouldPublish = true, Culture = "en", RobotLogLevel = "Info",
        };
        await proxy.StartAsync(options, CancellationToken.None);
        var result = await completed.Task.WaitAsync(TimeSpan.FromSeconds(60));
        // The packing process is told to shut down as the job ends, without waiting for it.
        for (var i = 0; i < 100 && !packer.Calls.Contains("shutdown"); i++)
        {
            await Task.Delay(100);
        }
        host()?.Dispose();
        return result;
    }

    [Fact]
    public async Task A_job_analyzes_packs_and_publishes_then_shuts_the_packing_process_down()
    {
        var packer = new Packer { AnalyzerMessages = { new(TraceLevel.Warning, "unused variable") } };

        var result = await Pack(packer);

        Assert.Equal(0, result.ErrorCode);
        Assert.Equal("[\n{\"Id\": \"Invoices\", \"Version\": \"1.2.3\"}\n]\n", result.Message.Replace("\r", ""));
        Assert.Equal("Invoices", Assert.Single(result.Packages).PackageId);
        Assert.Equal(new[] { "analyze /projects/Invoices", "pack /projects/Invoices 1.2.3", "publish Invoices", "shutdown" }, packer.Calls);
    }

    [Fact]
    public async Task An_analyzer_error_ends_the_job_with_code_120_before_packing()
    {
        var packer = new Packer { AnalyzerMessages = { new(TraceLevel.Warning, "unused variable"), new(TraceLevel.Error, "missing reference") } };

        var result = await Pack(packer);

        Assert.Equal(120, result.ErrorCode);
        Assert.Equal("missing reference", Assert.Single(result.AnalyzerResults).Message);
        Assert.Equal(new[] { "analyze /projects/Invoices", "shutdown" }, packer.Calls);
    }
}
