using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Project.Client.Ipc.Interfaces;
using UiPath.Studio.Project.Client.Ipc.Services;
using UiPath.Studio.Project.Contracts.Ipc;
using UiPath.Studio.Shared.Assemblies;
using Xunit;

namespace Enterprise.Tests.P173
{
    public interface IGreetingProjectEndpoint : IIpcHandshake
    {
        Task<string> Greet(string name);
    }

    /// <summary>A service that the project process hosts for the shell.</summary>
    public sealed class GreetingProjectEndpoint : IGreetingProjectEndpoint
    {
        public Task<bool> Handshake(Message<HandshakeArgs> message) => Task.FromResult(message.Payload.ClientFriendlyName == "shell");
        public Task OnConnectionEstablished() => Task.CompletedTask;
        public Task<string> Greet(string name) => Task.FromResult("hello " + name);
    }

    public sealed class GreetingShell : IIpcProxy<IGreetingProjectEndpoint>
    {
        public IGreetingProjectEndpoint Service { get; private set; }

        public async Task Connect(IGreetingProjectEndpoint service)
        {
            Assert.True(await service.Handshake(new Message<HandshakeArgs>(new HandshakeArgs { ClientFriendlyName = "shell" })));
            Service = service;
        }
    }

    public class ProjectProcessContainerTests
    {
        [Fact]
        public async Task ProjectOpensInTheProcessAndItsServicesAreConnected()
        {
            var shell = new GreetingShell();
            var process = new PipeProjectProcess();
            var log = new Log();
            var container = new ProjectProcessContainer(process.Create, TargetFramework.Windows, log);
            container.RegisterServiceProxy(shell, typeof(GreetingProjectEndpoint));
            try
            {
                Assert.True(await container.Initialize(new ProjectProcessInitArgs()));
                Assert.Equal(4242, container.ProcessId);
                Assert.Equal(TargetFramework.Windows, process.TargetFramework);
                Assert.Same(container, process.Callback);
                Assert.Same(container, process.Observer);
                Assert.Equal(typeof(GreetingProjectEndpoint).AssemblyQualifiedName, process.Service.InitArgs.Services.Values.Single());

                var loaded = await container.ExecuteStageOneOpen(new ProjectProcessOpenStageOneArgs { ProjectDirectory = "C:\\p", AssemblyPaths = new[] { "a.dll", "b.dll" } });
                Assert.Equal(new[] { "a.dll", "b.dll" }, loaded.Select(r => r.Path));
                Assert.Equal(AssemblyLoadResultType.Success, loaded[0].ResultType);
                Assert.Null(shell.Service);

                Assert.True(await container.ExecuteStageTwoOpen(new ProjectProcessOpenStageTwoArgs(new ProjectWrapperData())));
                Assert.True(process.Service.StageTwoOpened);
                Assert.Equal("hello robot", await shell.Service.Greet("robot"));
                Assert.Equal(new[] { "ExecuteStageOneOpen", "ConnectServices", "ExecuteStageTwoOpen" }, log.Methods.ToArray());
                Assert.All(log.Names, n => Assert.Equal("OpenProject.PerformanceLog", n));
            }
            finally
            {
                await container.Close();
                process.Dispose();
            }
            Assert.True(process.Service.Closed);
            Assert.Null(container.ProcessId);
        }

        [Fact]
        public async Task TimeoutsWhileStartingOrConnectingAreRecoverableButNotInStageOne()
        {
            var factory = new TimingOutFactory { TimeOutOnCreate = true };
            var container = new ProjectProcessContainer((n, c, o, t) => factory, TargetFramework.Legacy, new Log());
            var error = await Assert.ThrowsAsync<RecoverableException>(() => container.Initialize(new ProjectProcessInitArgs()));
            Assert.IsType<TimeoutException>(error.InnerException);
            Assert.False(string.IsNullOrEmpty(error.Message));

            factory.TimeOutOnCreate = false;
            Assert.True(await container.Initialize(new ProjectProcessInitArgs()));
            await Assert.ThrowsAsync<TimeoutException>(() => container.ExecuteStageOneOpen(new ProjectProcessOpenStageOneArgs()));

            container.RegisterServiceProxy(new GreetingShell(), typeof(GreetingProjectEndpoint));
            error = await Assert.ThrowsAsync<RecoverableException>(() => container.ExecuteStageTwoOpen(new ProjectProcessOpenStageTwoArgs(null)));
            Assert.IsType<TimeoutException>(error.InnerException);
        }

        [Fact]
        public async Task AProcessThatCannotStartOrHasEndedHasNoId()
        {
            var factory = new TimingOutFactory { NoProcess = true };
            var container = new ProjectProcessContainer((n, c, o, t) => factory, TargetFramework.Legacy, new Log());
            Assert.False(await container.Initialize(new ProjectProcessInitArgs()));
            Assert.Null(container.ProcessId);

            factory.NoProcess = false;
            Assert.True(await container.Initialize(new ProjectProcessInitArgs()));
            Assert.Equal(7, container.ProcessId);
            var ended = 0;
            ((IProcessObserverEvents)container).OnProcessTerminated += (s, e) => ended++;
            ((IProcessObserver)container).HandleProcessTerminated();
            Assert.Null(container.ProcessId);
            Assert.Equal(1, ended);
        }

        private sealed class Log : IPerformanceLog
        {
            public ConcurrentQueue<string> Names { get; } = new ConcurrentQueue<string>();
            public ConcurrentQueue<string> Methods { get; } = new ConcurrentQueue<string>();
            public IPerformanceLog GetLog(string logName)
            {
                Names.Enqueue(logName);
                return this;
            }

            public IDisposable TrackInterval(string context = null, string methodName = null)
            {
                Methods.Enqueue(methodName);
                return new MemoryStream();
            }
        }

        public sealed class ControlService : IProjectProcessControlService
        {
            private readonly PipeProjectProcess _process;

            public ControlService(PipeProjectProcess process) => _process = process;

            public ProjectProcessInitArgs InitArgs { get; private set; }
            public bool StageTwoOpened { get; private set; }
            public bool Closed { get; private set; }

            public Task<bool> Handshake(Message<HandshakeArgs> message) => Task.FromResult(true);
            public Task OnConnectionEstablished() => Task.CompletedTask;

            public Task<int> Initialize(ProjectProcessInitArgs args)
            {
                InitArgs = args;
                foreach (var service in args.Services)
                {
                    _process.Host(service.Key, Activator.CreateInstance(Type.GetType(service.Value)), typeof(IGreetingProjectEndpoint));
                }
                return Task.FromResult(4242);
            }

            public Task Close()
            {
                Closed = true;
                return Task.CompletedTask;
            }

            public Task<AssemblyLoadResult[]> ExecuteStageOneOpen(ProjectProcessOpenStageOneArgs args) =>
                LoadAssemblies(args.AssemblyPaths);

            public Task<bool> ExecuteStageTwoOpen(ProjectProcessOpenStageTwoArgs args)
            {
                StageTwoOpened = args.ProjectData != null;
                return Task.FromResult(true);
            }

            public Task<AssemblyLoadResult[]> LoadAssemblies(string[] paths) =>
                Task.FromResult(paths.Select(p => new AssemblyLoadResult(p, AssemblyLoadResultType.Success, "")).ToArray());

            public Task NotifyConnectionEstablished() => Task.CompletedTask;
        }

        /// <summary>The project process, hosted in this process on named pipes.</summary>
        public sealed class PipeProjectProcess : IMultiServiceIpcFactory<IProjectProcessControlService, IProcessCallback>
        {
            private readonly List<ServiceHost> _hosts = new List<ServiceHost>();

            public PipeProjectProcess()
            {
                Service = new ControlService(this);
            }

            public ControlService Service { get; }
            public IProcessCallback Callback { get; private set; }
            public IProcessObserver Observer { get; private set; }
            public TargetFramework TargetFramework { get; private set; }

            public IMultiServiceIpcFactory<IProjectProcessControlService, IProcessCallback> Create(string friendlyName, IProcessCallback callback, IProcessObserver observer, TargetFramework targetFramework)
            {
                Callback = callback;
                Observer = observer;
                TargetFramework = targetFramework;
                return this;
            }

            public void Host(string endpoint, object service, Type contract)
            {
                var host = new ServiceHostBuilder(null).UseNamedPipes(new NamedPipeSettings(endpoint))
                    .AddEndpoint(new EndpointSettings(contract, service)).Build();
                _hosts.Add(host);
                _ = host.RunAsync();
            }

            public Task<IProjectProcessControlService> CreateProxy(string endpoint, string exeLocation = null, bool ownsRemoteProcess = true)
            {
                Host(endpoint, Service, typeof(IProjectProcessControlService));
                return Task.FromResult(new NamedPipeClientBuilder<IProjectProcessControlService>(endpoint).Build());
            }

            public Task<T> ConnectService<T>(string endpoint) where T : class
            {
                return Task.FromResult(new NamedPipeClientBuilder<T>(endpoint).Build());
            }

            public void ShutDownProxy()
            {
            }

            public void Dispose() => _hosts.ForEach(h => h.Dispose());
        }

        private sealed class TimingOutFactory : IMultiServiceIpcFactory<IProjectProcessControlService, IProcessCallback>, IProjectProcessControlService
        {
            public bool TimeOutOnCreate { get; set; }
            public bool NoProcess { get; set; }

            public Task<IProjectProcessControlService> CreateProxy(string endpoint, string exeLocation = null, bool ownsRemoteProcess = true)
            {
                if (TimeOutOnCreate)
                    throw new TimeoutException();
                return Task.FromResult<IProjectProcessControlService>(NoProcess ? null : this);
            }

            public Task<T> ConnectService<T>(string endpoint) where T : class => throw new TimeoutException();
            public void ShutDownProxy() { }
            public void Dispose() { }
            public Task<bool> Handshake(Message<HandshakeArgs> message) => Task.FromResult(true);
            public Task OnConnectionEstablished() => Task.CompletedTask;
            public Task<int> Initialize(ProjectProcessInitArgs args) => Task.FromResult(7);
            public Task Close() => Task.CompletedTask;
            public Task<AssemblyLoadResult[]> ExecuteStageOneOpen(ProjectProcessOpenStageOneArgs args) => throw new TimeoutException();
            public Task<bool> ExecuteStageTwoOpen(ProjectProcessOpenStageTwoArgs args) => Task.FromResult(true);
            public Task<AssemblyLoadResult[]> LoadAssemblies(string[] paths) => Task.FromResult(new AssemblyLoadResult[0]);
            public Task NotifyConnectionEstablished() => Task.CompletedTask;
        }
    }
}
