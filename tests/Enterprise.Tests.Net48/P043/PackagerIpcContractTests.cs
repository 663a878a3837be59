using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using UiPath.ProjectPackager.IpcContracts;
using UiPath.ProjectPackager.IpcContracts.Common;
using UiPath.ProjectPackager.IpcContracts.Publish;
using Xunit;

namespace Enterprise.Tests.P043
{
    public class PackagerIpcContractTests
    {
        private sealed class PackagerService : IPackagerIpcService
        {
            public AnalyzeProjectIpcArgs Analyzed { get; private set; }
            public PackProjectIpcArgs Packed { get; private set; }
            public PublishProjectIpcArgs Published { get; private set; }

            public async Task<bool> Handshake(Message<HandshakeArgs> message)
            {
                await message.GetCallback<IPackagerIpcCallback>().OnLogMessage("packer ready", LogLevel.Warning);
                return true;
            }

            public Task<AnalyzeProjectIpcResult> AnalyzeProject(AnalyzeProjectIpcArgs args, CancellationToken ct = default)
            {
                Analyzed = args;
                return Task.FromResult(new AnalyzeProjectIpcResult(false, new List<AnalyzeIpcMessage> { new AnalyzeIpcMessage(TraceLevel.Error, "variable name too long") }, "rules broken"));
            }

            public Task<PackProjectIpcResult> PackProject(PackProjectIpcArgs args, CancellationToken ct = default)
            {
                Packed = args;
                return Task.FromResult(new PackProjectIpcResult(0, new List<IpcNugetPackage> { new IpcNugetPackage("Invoices", args.PackageVersion.ToString(), "/out/Invoices.1.2.3.nupkg") }));
            }

            public Task<PublishIpcResult> PublishProject(PublishProjectIpcArgs args, CancellationToken ct = default)
            {
                Published = args;
                return Task.FromResult(new PublishIpcResult(true, args.Packages.ToList()));
            }

            public Task Shutdown() => Task.CompletedTask;
        }

        private sealed class Callback : IPackagerIpcCallback
        {
            public ConcurrentQueue<(string, LogLevel)> Lines { get; } = new ConcurrentQueue<(string, LogLevel)>();

            public Task OnLogMessage(string logMessage, LogLevel logLevel = LogLevel.Information)
            {
                Lines.Enqueue((logMessage, logLevel));
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task PackJobCrossesThePipeWithItsCallback()
        {
            var pipe = "p043-" + Guid.NewGuid().ToString("N");
            var service = new PackagerService();
            var provider = new ServiceCollection().AddSingleton<IPackagerIpcService>(service).BuildServiceProvider();
            var host = new ServiceHostBuilder(provider).UseNamedPipes(new NamedPipeSettings(pipe))
                .AddEndpoint<IPackagerIpcService, IPackagerIpcCallback>().Build();
            _ = host.RunAsync();
            var callback = new Callback();
            var client = new NamedPipeClientBuilder<IPackagerIpcService, IPackagerIpcCallback>(pipe, IpcHelpers.BasicIpcServiceProvider())
                .CallbackInstance(callback).Build();
            var feeds = new[] { new IpcFeedModel("https://feed.example/v3/index.json") };
            try
            {
                Assert.True(await client.Handshake(new Message<HandshakeArgs>(null)));
                Assert.Equal(new[] { ("packer ready", LogLevel.Warning) }, callback.Lines.ToArray());

                var analyzed = await client.AnalyzeProject(new AnalyzeProjectIpcArgs("/p/Invoices", "/p/rules.json", IpcAnalyzerAction.Validate | IpcAnalyzerAction.Metadata, feeds));
                Assert.Equal(IpcAnalyzerAction.Validate | IpcAnalyzerAction.Metadata, service.Analyzed.Action);
                Assert.Equal("https://feed.example/v3/index.json", service.Analyzed.NuGetSources.Single().NugetFeed);
                Assert.False(analyzed.Succeeded);
                Assert.Equal(TraceLevel.Error, analyzed.AnalyzerMessages.Single().Level);
                Assert.Equal("rules broken", analyzed.ErrorMessage);

                var packed = await client.PackProject(new PackProjectIpcArgs("/p/Invoices", "/out", "ann", new Version(1, 2, 3), false, true, feeds));
                Assert.Equal(new Version(1, 2, 3), service.Packed.PackageVersion);
                Assert.Null(service.Packed.ReleaseNotes);
                Assert.False(service.Packed.UseCompilerV3);
                Assert.True(service.Packed.SkipDependencyOptimization);

                var feed = new IpcPublishFeedModel(IpcPublishTarget.NugetFeed, NugetFeed: "https://feed.example/push", NugetApiKey: "key-1");
                var published = await client.PublishProject(new PublishProjectIpcArgs(packed.Packages, feed));
                Assert.Equal(IpcPublishTarget.NugetFeed, service.Published.FeedModel.PublishTarget);
                IpcFeedModel baseFeed = service.Published.FeedModel;
                Assert.Equal(("https://feed.example/push", null, "key-1"), (baseFeed.NugetFeed, baseFeed.OrchestratorToken, baseFeed.NugetApiKey));
                Assert.True(published.Succeeded);
                Assert.Equal(new IpcNugetPackage("Invoices", "1.2.3", "/out/Invoices.1.2.3.nupkg"), published.Packages.Single());
            }
            finally
            {
                host.Dispose();
            }
        }
    }
}
