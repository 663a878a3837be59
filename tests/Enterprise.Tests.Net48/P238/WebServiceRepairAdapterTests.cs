using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.WebServiceRepair.Shared;
using UiPath.Studio.WebServiceRepair.Shared.Interfaces;
using UiPath.Studio.WebServiceRepair.Shared.Models.Base;
using UiPath.Studio.WebServiceRepair.Shared.Models.JobArgs;
using UiPath.Studio.WebServiceRepair.Shared.Services;
using UiPath.Studio.WebServiceRepair.Shared.Services.Interfaces;
using Xunit;

namespace Enterprise.Tests.P238
{
    public class WebServiceRepairAdapterTests
    {
        public sealed class RepairServer : IWebServiceRepairIpcService
        {
            public ConcurrentQueue<HandshakeArgs> Clients { get; } = new ConcurrentQueue<HandshakeArgs>();

            public Task<bool> Handshake(Message<HandshakeArgs> message)
            {
                Clients.Enqueue(message.Payload);
                return Task.FromResult(true);
            }

            public Task OnConnectionEstablished() => Task.CompletedTask;

            public Task<IEnumerable<string>> StartServicesRepair(WebServiceRepairServerInitArgs args)
            {
                return Task.FromResult<IEnumerable<string>>(args.Assemblies.Select(a => args.ProjectPath + ":" + a).ToArray());
            }
        }

        private sealed class NoProcesses : IProcessService
        {
            public IProcess GetProcessById(int processId) => null;
            public IProcess GetCurrentProcess() => null;
        }

        private static WebServiceRepairServerAdapter NewAdapter() =>
            new WebServiceRepairServerAdapter(false, (name, callback, observer) =>
                new WebServiceRepairIpcFactory(name, callback, observer, new IpcFactoryBaseServices(new FileSystem(), new NoProcesses())));

        [Fact]
        public async Task A_repair_runs_in_the_helper_and_its_progress_reaches_the_caller()
        {
            var endpoint = "p238-" + Guid.NewGuid().ToString("N");
            var server = new RepairServer();
            var provider = new ServiceCollection().AddIpc().AddSingleton<IWebServiceRepairIpcService>(server).BuildServiceProvider();
            using (var host = new ServiceHostBuilder(provider).UseNamedPipes(new NamedPipeSettings(endpoint)).AddEndpoint<IWebServiceRepairIpcService, IWebServiceRepairIpcCallback>().Build())
            {
                var running = host.RunAsync();
                var adapter = NewAdapter();
                var progress = new List<string>();

                await adapter.ConnectToServer(endpoint, "Studio", ownsServerInstance: false);
                var repaired = await adapter.StartServicesRepair(
                    new WebServiceRepairServerInitArgs { ProjectPath = "proj", Assemblies = new[] { "Weather", "Stock" } },
                    new WebServiceRepairServiceCallArgs { OnProgressChanged = p => progress.Add(p.WebServiceName) });

                // The helper reports each service through the callback that the adapter handed it
                // (the IPC stand-in opens one pipe per call, so the test plays the helper's calls).
                await adapter.ReportProgress("Weather");
                await adapter.ReportProgress("Stock");

                Assert.True(adapter.IsAvailable);
                Assert.Equal(new[] { "proj:Weather", "proj:Stock" }, repaired);
                Assert.Equal(new[] { "Weather", "Stock" }, progress);
                var client = Assert.Single(server.Clients);
                Assert.Equal("Studio", client.ClientFriendlyName);
                Assert.Null(client.ParentProcessId);
                await Assert.ThrowsAsync<InvalidOperationException>(() => adapter.ConnectToServer(endpoint, "Studio", false));
                await adapter.Close();
                Assert.False(adapter.IsAvailable);
            }
        }

        [Fact]
        public async Task Without_the_helper_program_no_proxy_is_made_and_its_exit_is_reported()
        {
            var adapter = NewAdapter();
            var terminated = 0;
            adapter.OnProcessTerminated += (s, e) => terminated++;

            var factory = new WebServiceRepairIpcFactory("Studio", adapter, adapter, new IpcFactoryBaseServices(new FileSystem(), new NoProcesses()));
            Assert.Null(await factory.CreateProxy("p238-none", "/no/such/" + WebServiceRepairUtils.GetAppName()));

            adapter.HandleProcessTerminated();
            Assert.Equal(1, terminated);
            Assert.False(adapter.IsAvailable);
        }

        [Fact]
        public void Only_endpoints_after_the_second_get_an_index_suffix()
        {
            Assert.Equal("pipe", WebServiceRepairIpcFactory.FormatEndpoint("pipe", 1));
            Assert.Equal("pipe-3", WebServiceRepairIpcFactory.FormatEndpoint("pipe", 3));
        }
    }
}
