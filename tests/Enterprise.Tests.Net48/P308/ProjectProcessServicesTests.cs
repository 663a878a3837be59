using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Interfaces;
using UiPath.Analyzer.Shared.Service;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.Plugin.Workflow.BusyService;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer;
using UiPath.Studio.Project.Analyzer.Services;
using UiPath.Studio.Project.BusyService;
using UiPath.Studio.Project.Database.Services;
using Xunit;

namespace Enterprise.Tests.P308
{
    public class ProjectProcessServicesTests
    {
        [Fact]
        public async Task DatabaseStartsWithAFreshConnectionAndGetsTheProject()
        {
            var adapter = new Adapter();
            var service = new ExternalProcessDatabaseInitService(adapter);

            await service.Start();
            await service.Start();
            Assert.Equal(2, adapter.Connections.Count);
            Assert.NotEqual(adapter.Connections[0], adapter.Connections[1]);
            Assert.True(Guid.TryParse(adapter.Connections[0], out _));
            Assert.Equal(new[] { "Studio", "Studio" }, adapter.FriendlyNames);

            await service.SetProjectData(new DbProjectDataArgs { Assemblies = new[] { "a.dll" }, ProjectFolder = "C:\\p" });
            Assert.Equal(new[] { "a.dll" }, adapter.InitArgs.Assemblies);
            Assert.Equal("C:\\p", adapter.InitArgs.ProjectFolder);
            Assert.Equal(CultureInfo.CurrentUICulture.Name, adapter.InitArgs.UiCultureName);
        }

        [Fact]
        public async Task DatabaseClosesBeforeDisposingAndAFailedCloseIsOnlyTraced()
        {
            var adapter = new Adapter();
            await new ExternalProcessDatabaseInitService(adapter).DisposeAsync();
            Assert.Equal(new[] { "Close", "Dispose" }, adapter.Calls);

            var failing = new Adapter { FailClose = true };
            await new ExternalProcessDatabaseInitService(failing).DisposeAsync();
            Assert.Equal(new[] { "Close" }, failing.Calls);

            await Assert.ThrowsAsync<InvalidOperationException>(() => new ExternalProcessDatabaseInitService(null).SetProjectData(new DbProjectDataArgs()));
        }

        [Fact]
        public async Task AnalyzerIsCreatedAgainstTheDatabaseServerAndShutDownWhenTheServerEnds()
        {
            var adapter = new Adapter();
            var proxies = new ProxyFactory();
            var factory = new ExternalProcessAnalyzerFactory(proxies, adapter);

            var first = (Analyzer)await factory.CreateWorkflowAnalyzer();
            Assert.Equal(new[] { "ShutDownProxy", "SetDataBaseServerEndpoint analyzer-pipe", "CreateProxy" }, proxies.Calls);

            adapter.Terminate();
            Assert.Equal(1, first.Shutdowns);

            var second = (Analyzer)await factory.CreateWorkflowAnalyzer();
            await factory.DisposeAsync();
            Assert.Equal(1, second.Shutdowns);
            Assert.Contains("Dispose", adapter.Calls);
            Assert.Equal("Dispose", proxies.Calls[proxies.Calls.Count - 1]);

            adapter.Terminate();
            Assert.Equal(1, second.Shutdowns);
        }

        [Fact]
        public void OnlyTheConsoleProfileGetsTheCommandLineAnalyzerEndpoints()
        {
            var console = new Locator();
            UiPath.Studio.Project.Analyzer.Services.ServiceRegistry.Register(console, new Profile("Console"));
            Assert.IsType<CliAnalyzerCallbackProjectEndpoint>(console.ResolveType<IStudioAnalyzerCallback>());
            Assert.IsType<CliAnalyzerCallbackProjectEndpoint>(console.ResolveType<ICliAnalyzerCallbackProjectEndpoint>());
            Assert.IsType<CliAnalyzerProjectEndpoint>(console.ResolveType<ICliAnalyzerProjectEndpoint>());
            Assert.False(console.Has<IWorkflowAnalyzerCallback>());

            var studio = new Locator();
            UiPath.Studio.Project.Analyzer.Services.ServiceRegistry.Register(studio, new Profile("console"));
            Assert.IsType<WorkflowAnalyzerCallback>(studio.ResolveType<IStudioAnalyzerCallback>());
            Assert.IsType<WorkflowAnalyzerCallback>(studio.ResolveType<IWorkflowAnalyzerCallback>());
            Assert.False(studio.Has<ICliAnalyzerProjectEndpoint>());
        }

        [Fact]
        public async Task BusyCallsAreAnsweredByTheShell()
        {
            var shell = new BusyShell();
            var endpoint = new ApiBusyServiceProjectEndpoint();
            endpoint.Connect(shell);

            Assert.True(await endpoint.Begin("Saving", "scope-1"));
            Assert.False(await endpoint.SetStatus("Saving 2"));
            Assert.True(await endpoint.DisposeBusyScope("scope-1"));
            Assert.Equal(new[] { "Begin Saving scope-1", "SetStatus Saving 2", "Dispose scope-1" }, shell.Calls);
        }

        private sealed class Adapter : IDataBaseAdapter
        {
            public List<string> Connections { get; } = new List<string>();
            public List<string> FriendlyNames { get; } = new List<string>();
            public List<string> Calls { get; } = new List<string>();
            public DataBaseServerInitArgs InitArgs { get; private set; }
            public bool FailClose { get; set; }

            public event EventHandler OnProcessTerminated;

            public void Terminate() => OnProcessTerminated?.Invoke(this, EventArgs.Empty);

            public Task ConnectToServer(string endPoint, string friendlyName, bool ownsServerInstance = true, string exeLocation = null)
            {
                Assert.True(ownsServerInstance);
                Connections.Add(endPoint);
                FriendlyNames.Add(friendlyName);
                return Task.CompletedTask;
            }

            public Task Init(DataBaseServerInitArgs initArgs, DataBaseServiceCallArgs callArgs)
            {
                InitArgs = initArgs;
                return Task.CompletedTask;
            }

            public string GetAnalyzerEndpoint() => "analyzer-pipe";

            public Task Close()
            {
                Calls.Add("Close");
                return FailClose ? throw new InvalidOperationException("gone") : Task.CompletedTask;
            }

            public void Dispose() => Calls.Add("Dispose");
        }

        private sealed class Analyzer : IWorkflowAnalyzer
        {
            public int Shutdowns { get; private set; }

            public Task Shutdown()
            {
                Shutdowns++;
                return Task.CompletedTask;
            }
        }

        private sealed class ProxyFactory : IAnalyzerProxyFactory
        {
            public List<string> Calls { get; } = new List<string>();

            public void SetDataBaseServerEndpoint(string endpoint) => Calls.Add("SetDataBaseServerEndpoint " + endpoint);

            public Task<IWorkflowAnalyzer> CreateProxy(string endpoint, string exeLocation = null, bool ownsRemoteProcess = true)
            {
                Assert.True(Guid.TryParse(endpoint, out _));
                Calls.Add("CreateProxy");
                return Task.FromResult<IWorkflowAnalyzer>(new Analyzer());
            }

            public void ShutDownProxy() => Calls.Add("ShutDownProxy");

            public void Dispose() => Calls.Add("Dispose");
        }

        private sealed class BusyShell : IApiBusyServiceShellEndpoint
        {
            public List<string> Calls { get; } = new List<string>();

            public Task<bool> Begin(string status, string scopeId)
            {
                Calls.Add($"Begin {status} {scopeId}");
                return Task.FromResult(true);
            }

            public Task<bool> SetStatus(string status)
            {
                Calls.Add("SetStatus " + status);
                return Task.FromResult(false);
            }

            public Task<bool> DisposeBusyScope(string scopeId)
            {
                Calls.Add("Dispose " + scopeId);
                return Task.FromResult(true);
            }
        }

        private sealed class Profile : IProfile
        {
            public Profile(string key) => ProfileKey = key;
            public string ProfileKey { get; }
            public bool GetFlag(string flagName) => false;
            public bool GetFlag(string flagName, bool ignoreUserSettings) => GetFlag(flagName);
            public string DisplayName => ProfileKey;
            public bool IsUserSelectable => true;
            public System.Collections.Generic.IEnumerable<string> GetValues(string key) => System.Linq.Enumerable.Empty<string>();
            public bool IsAvailable => true;
        }

        /// <summary>The host's service locator, played by a dictionary of factories; concrete types resolve unregistered.</summary>
        private sealed class Locator : IServiceLocator
        {
            public void Dispose() { }
            private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

            public bool Has<T>() => _factories.ContainsKey(typeof(T));

            public void RegisterType<TInterface, TImplementation>(RegistrationType registrationType = RegistrationType.Singleton) where TImplementation : TInterface =>
                _factories[typeof(TInterface)] = () => ResolveType<TImplementation>();

            public void RegisterType<T>(RegistrationType registrationType = RegistrationType.Singleton) =>
                _factories[typeof(T)] = () => Activator.CreateInstance(typeof(T));

            public void RegisterType<T>(Func<IServiceLocator, T> factory, RegistrationType registrationType = RegistrationType.Singleton) =>
                _factories[typeof(T)] = () => factory(this);

            public void RegisterInstance<T>(T instance) where T : class => _factories[typeof(T)] = () => instance;

            public void RegisterInstance<T>(T instance, params Type[] types) where T : class
            {
                foreach (var type in types)
                    _factories[type] = () => instance;
            }

            public T ResolveType<T>() => _factories.TryGetValue(typeof(T), out var factory) ? (T)factory() : Activator.CreateInstance<T>();

            public T ResolveType<T>(params object[] arguments) => ResolveType<T>();

            public IServiceLocator CreateNew(Func<IServiceLocator, bool> registrations) => throw new NotSupportedException();
        }
    }
}
