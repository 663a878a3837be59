using System;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Shared.Ipc;
using UiPath.Studio.DataBaseServer.Shared.Ipc.Wrappers;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using Xunit;

namespace Enterprise.Tests.P098
{
    public interface IHandshakeService : IIpcHandshake
    {
    }

    public interface IHandshakeCallback
    {
        Task Welcome(string serverName);
    }

    public class DataBaseServerIpcTests
    {
        [Fact]
        public void ZippedBytesUnzipToTheSameBytes()
        {
            var bytes = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("workflow ", 500)));

            var zipped = ZipUtils.Zip(bytes);

            Assert.True(zipped.Length < bytes.Length);
            Assert.Equal(bytes, ZipUtils.Unzip(zipped));
        }

        [Fact]
        public void BinaryValuesCarryAnObjectAndDropTheBlobOnceRead()
        {
            var hash = new QueryFileHashResult { FileName = "Main.xaml", Hash = new byte[] { 1, 2, 3 } };

            var zipped = new BinaryZipValue { Blob = BinaryZipValueFactory.Create(hash).Blob };
            var plain = new BinaryValue { Blob = hash.ToBinaryValue().Blob };

            Assert.Equal("Main.xaml", zipped.Unwrap<QueryFileHashResult>().FileName);
            Assert.Null(zipped.Blob);
            Assert.Equal(new byte[] { 1, 2, 3 }, plain.Unwrap<QueryFileHashResult>().Hash);
            Assert.Null(plain.Blob);
        }

        [Fact]
        public void NullValuesUnwrapToNull()
        {
            Assert.Null(BinaryValueFactory.Create<object>(null).Unwrap());
            Assert.Null(BinaryZipValueFactory.Create<object>(null).Unwrap());
        }

        [Fact]
        public void ServerEndsWhenItsParentIsGone()
        {
            var processes = new Processes();

            new ParentProcessMonitor(processes).Attach(4242);

            Assert.True(processes.Current.Killed);
        }

        [Fact]
        public void ServerEndsWhenItsParentExits()
        {
            var processes = new Processes { Parent = new FakeProcess() };

            new ParentProcessMonitor(processes).Attach(4242);
            Assert.True(processes.Parent.EnableRaisingEvents);
            Assert.False(processes.Current.Killed);

            processes.Parent.Exit();
            Assert.True(processes.Current.Killed);
        }

        [Fact]
        public void ProxyWithoutServerProgramIsNotCreated()
        {
            var factory = new Factory("shell", "NoSuchServer.exe");

            Assert.Null(factory.CreateProxy("p098-none").Result);
        }

        [Fact]
        public async Task ClientShakesHandsWithTheServerOverTheNamedPipe()
        {
            var endpoint = "p098-" + Guid.NewGuid().ToString("N");
            var service = new HandshakeService();
            var server = new Server(service);
            var running = server.RunServer(endpoint);
            var callback = new HandshakeCallback();
            var factory = new Factory("workflow designer", "unused.exe", callback);

            var proxy = await factory.CreateProxy(endpoint, ownsRemoteProcess: false);
            var answer = await proxy.Handshake(new Message<HandshakeArgs>(new HandshakeArgs { ClientFriendlyName = "again" }));

            Assert.True(answer);
            Assert.Equal(new[] { "workflow designer", "again" }, service.Clients.ToArray());
            Assert.Null(service.ParentProcessId);
            Assert.Equal(new[] { "db server", "db server" }, callback.Welcomes.ToArray());

            server.Dispose();
            Assert.Same(running, await Task.WhenAny(running, Task.Delay(10000)));
        }

        [Fact]
        public async Task The_adapter_connects_to_the_database_server_hands_it_the_project_and_asks_it_queries()
        {
            var endpoint = "p098-" + Guid.NewGuid().ToString("N");
            var exe = System.IO.Path.Combine(AppContext.BaseDirectory, UiPath.Studio.DataBaseServer.Shared.Services.DataBaseIpcFactory.ServerAppName);
            using (var server = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", $"\"{exe}\" -e {endpoint}") { UseShellExecute = false }))
            {
                try
                {
                    var adapter = new UiPath.Studio.DataBaseServer.Shared.Services.DataBaseServerAdapter();

                    await adapter.ConnectToServer(endpoint, "Studio");
                    await adapter.Init(new DataBaseServerInitArgs { ProjectFolder = "/work/project" }, new UiPath.Studio.DataBaseServer.Shared.Services.DataBaseServiceCallArgs());
                    await adapter.Query(new QueryActivityReferencesArgs { Workflows = new[] { "Main.xaml" } },
                        new UiPath.Studio.DataBaseServer.Shared.Services.DataBaseServiceCallArgs<QueryActivityReferencesResult>());

                    Assert.True(adapter.IsAvailble);
                    await adapter.Close();
                    Assert.False(adapter.IsAvailble);
                    MonoExit.Exited(server, 20000);
                }
                finally
                {
                    if (!server.HasExited) server.Kill();
                }
            }
        }

        public sealed class HandshakeService : IHandshakeService
        {
            public System.Collections.Concurrent.ConcurrentQueue<string> Clients { get; } = new System.Collections.Concurrent.ConcurrentQueue<string>();
            public int? ParentProcessId { get; private set; } = -1;

            public Task<bool> Handshake(Message<HandshakeArgs> message)
            {
                Clients.Enqueue(message.Payload.ClientFriendlyName);
                ParentProcessId = message.Payload.ParentProcessId;
                return new CoreIpcMessageWrapper<HandshakeArgs>(message).GetCallback<IHandshakeCallback>().Welcome("db server")
                    .ContinueWith(_ => true);
            }
        }

        public sealed class HandshakeCallback : IHandshakeCallback
        {
            public System.Collections.Concurrent.ConcurrentQueue<string> Welcomes { get; } = new System.Collections.Concurrent.ConcurrentQueue<string>();

            public Task Welcome(string serverName)
            {
                Welcomes.Enqueue(serverName);
                return Task.CompletedTask;
            }
        }

        private sealed class Server : IpcServerBase<IHandshakeService, IHandshakeCallback>
        {
            public Server(IHandshakeService service) : base(service)
            {
            }
        }

        private sealed class Factory : IpcFactoryBase<IHandshakeService, IHandshakeCallback>
        {
            private readonly string _appName;

            public Factory(string friendlyName, string appName, IHandshakeCallback callback = null) : base(friendlyName, callback, null, new FileSystem())
            {
                _appName = appName;
            }

            protected override string AppName => _appName;

            protected override string FormatArguments(string endpoint) => "-e " + endpoint;
        }

        private sealed class FakeProcess : IProcess
        {
            public bool EnableRaisingEvents { get; set; }
            public bool Killed { get; private set; }
            public string MainModuleFileName => "server.exe";
            public event EventHandler Exited;
            public void Kill() => Killed = true;
            public void Exit() => Exited?.Invoke(this, EventArgs.Empty);
            public int Id => 1;
            public bool HasExited => false;
            public void Dispose() { }
        }

        private sealed class Processes : IProcessService
        {
            public FakeProcess Parent { get; set; }
            public FakeProcess Current { get; } = new FakeProcess();
            public IProcess GetProcessById(int processId) => Parent;
            public IProcess GetCurrentProcess() => Current;
        }
    }
}
