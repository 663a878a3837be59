using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using UiPath.AutomationGateway.Helper.GatewayClient;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.AutomationGateway;
using UiPath.Studio.Plugin.AutomationGateway.Configuration;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;
using UiPath.Studio.Plugin.AutomationGateway.Services;
using Xunit;

namespace Enterprise.Tests.P100
{
    public class AutomationGatewayTests
    {
        /// <summary>A satellite as the gateway finds them: a "*.Satellite.dll" beside the program.</summary>
        private const string SatelliteSource = @"
using System;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;
public sealed class ProbeSatellite : IAutomationSatellite
{
    public static int Disposed;
    private IAutomationSatelliteServiceLocator _locator;
    public void Initialize(IAutomationSatelliteServiceLocator locator) => _locator = locator;
    public void RegisterRoutes(IRouteRegistration routes)
    {
        routes.AddGetRoute<string>(""/probe/echo/{word}"", (p, simple) => new InspectionResult<string> { Result = (string)((Nancy.DynamicDictionary)p)[""word""] + _locator.ResolveService<string>(), Duration = 5 });
        routes.AddPostRoute<int>(""/probe/length"", (p, body, simple) => new InspectionResult<int> { Result = body.Length });
        routes.AddGetRoute(""/probe/fail"", (p, simple) => throw new InvalidOperationException(""broken""));
    }
    public void Dispose() => Disposed++;
}";

        private static readonly Lazy<Type> SatelliteType = new Lazy<Type>(CompileSatellite);

        private static Type CompileSatellite()
        {
            var references = new[] { typeof(object), typeof(IAutomationSatellite), typeof(Nancy.DynamicDictionary), typeof(Attribute) }
                .Select(t => t.Assembly.Location)
                .Concat(new[] { "System.Runtime.dll", "netstandard.dll", "System.Linq.Expressions.dll" }.Select(n => Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), n)))
                .Distinct()
                .Select(p => MetadataReference.CreateFromFile(p));
            var compilation = CSharpCompilation.Create("P100Probe.Satellite", new[] { CSharpSyntaxTree.ParseText(SatelliteSource) }, references,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location ?? typeof(AutomationGatewayService).Assembly.Location), "P100Probe.Satellite.dll");
            var emit = compilation.Emit(path);
            Assert.True(emit.Success, string.Join("\n", emit.Diagnostics));
            try
            {
                // The service loads the file itself; the test only needs its type afterwards.
                using var service = Started(out _);
                return service.GetActiveSatellites().Single().GetType();
            }
            finally
            {
                File.Delete(path);
            }
        }

        private sealed class ExtendedFileSystem : FileSystem, IExtendedFileSystem
        {
            public event System.EventHandler<UiPath.Studio.Contracts.Desktop.BeginAccessEventArgs> OnBeginAccess;
            public event System.EventHandler<System.IO.Abstractions.FileSystemInfoBase> OnEndAccess;
            public System.Threading.Tasks.Task<UiPath.Studio.Contracts.Desktop.IBeginAccessResult> BeginAccessAsync(UiPath.Studio.Contracts.Desktop.IBeginAccessArgs args) => System.Threading.Tasks.Task.FromResult<UiPath.Studio.Contracts.Desktop.IBeginAccessResult>(new UiPath.Studio.Contracts.Desktop.BeginAccessResult { AccessMode = args.DesiredAccess });
            public bool CanHandle(System.IO.Abstractions.FileSystemInfoBase path) => true;
            public System.Threading.Tasks.Task<bool> CanHandleAsync(System.IO.Abstractions.FileSystemInfoBase path) => System.Threading.Tasks.Task.FromResult(true);
            public void Delete(System.IO.Abstractions.FileSystemInfoBase item) => throw new System.NotSupportedException();
            public System.Threading.Tasks.Task DeleteAsync(System.IO.Abstractions.FileSystemInfoBase item) => throw new System.NotSupportedException();
            public System.Threading.Tasks.Task EndAccessAsync(UiPath.Studio.Contracts.Desktop.IEndAccessArgs args) => System.Threading.Tasks.Task.CompletedTask;
            public System.Collections.Generic.IEnumerable<UiPath.Studio.Contracts.Desktop.IIsEditingAllowedResult> IsEditingAllowed(System.IO.Abstractions.FileSystemInfoBase path) => new UiPath.Studio.Contracts.Desktop.IIsEditingAllowedResult[0];
            public void Move(System.IO.Abstractions.FileSystemInfoBase from, System.IO.Abstractions.FileSystemInfoBase to) => throw new System.NotSupportedException();
            public System.Threading.Tasks.Task MoveAsync(System.IO.Abstractions.FileSystemInfoBase from, System.IO.Abstractions.FileSystemInfoBase to) => throw new System.NotSupportedException();
            public void SendToTrash(System.IO.Abstractions.FileSystemInfoBase fileInfo) => throw new System.NotSupportedException();
            private readonly UiPath.Studio.Contracts.FileSystem.ServiceRepository _services = new UiPath.Studio.Contracts.FileSystem.ServiceRepository();
            public System.Collections.Generic.IEnumerable<T> EnumerateRegisteredServices<T>() where T : class => _services.EnumerateRegisteredServices<T>();
            public void RegisterService<T>(T service, UiPath.Studio.Contracts.ServicePriority priority = UiPath.Studio.Contracts.ServicePriority.Default) where T : class => _services.RegisterService(service, priority);
            public void UnregisterService<T>(T service) where T : class => _services.UnregisterService(service);
        }

        /// <summary>The studio's container as far as the plug-in uses it.</summary>
        private sealed class Locator : IServiceLocator
        {
            public void Dispose() { }
            public Dictionary<Type, object> Instances { get; } = new Dictionary<Type, object>();
            public List<(Type Service, Type Implementation, RegistrationType Lifetime)> Registrations { get; } = new();
            public void RegisterType<TInterface, TImplementation>(RegistrationType registrationType = RegistrationType.Singleton) where TImplementation : TInterface
                => Registrations.Add((typeof(TInterface), typeof(TImplementation), registrationType));
            public void RegisterType<T>(RegistrationType registrationType = RegistrationType.Singleton) => Registrations.Add((typeof(T), typeof(T), registrationType));
            public void RegisterType<T>(Func<IServiceLocator, T> factory, RegistrationType registrationType = RegistrationType.Singleton) => Instances[typeof(T)] = factory(this);
            public void RegisterInstance<T>(T instance) where T : class => Instances[typeof(T)] = instance;
            public void RegisterInstance<T>(T instance, params Type[] types) where T : class => Instances[typeof(T)] = instance;
            public T ResolveType<T>() => (T)Instances[typeof(T)];
            public T ResolveType<T>(params object[] arguments) => ResolveType<T>();
            public IServiceLocator CreateNew(Func<IServiceLocator, bool> registrations)
            {
                var child = new Locator();
                foreach (var pair in Instances)
                {
                    child.Instances.Add(pair.Key, pair.Value);
                }

                registrations(child);
                return child;
            }
        }

        /// <summary>A service started on a free port; one whose start found the port taken is disposed and another made.</summary>
        private static AutomationGatewayService Started(out string url)
        {
            string address = null;
            var service = LoopbackPort.Bind(port =>
            {
                var started = new AutomationGatewayService(new ExtendedFileSystem(), new Locator { Instances = { [typeof(string)] = "!" } }, null);
                try
                {
                    started.Start(address = $"http://127.0.0.1:{port}/");
                }
                catch (HttpListenerException)
                {
                    started.Dispose();
                    throw;
                }

                return started;
            }, e => e is HttpListenerException);
            url = address;
            return service;
        }

        [Fact]
        public async Task The_gateway_serves_the_routes_of_the_satellites_beside_the_program_in_full_and_simple_form()
        {
            var satelliteType = SatelliteType.Value;
            var service = Started(out var url);
            try
            {
                Assert.True(service.IsInitialized);
                Assert.Same(satelliteType, service.GetActiveSatellites().Single().GetType());
                Assert.Throws<InvalidOperationException>(() => service.Start(url));

                var client = new HttpGatewayClient(url);
                var full = await client.GetFullResultAsync<string>("/probe/echo/hello");
                Assert.Equal("hello!", full.Result);
                Assert.Equal(5, full.Duration);
                Assert.Equal("hello!", await client.GetSimpleResultAsync<string>("/probe/echo/hello"));
                Assert.Equal(4, await client.GetSimpleResultAsync<int>("/probe/length", "abcd"));

                var failure = await client.GetRawResultAsync("/probe/fail", null);
                Assert.Contains("broken", failure);
                Assert.Equal("null", await client.GetRawResultAsync("/simple/probe/fail", null));
            }
            finally
            {
                var disposedBefore = (int)satelliteType.GetField("Disposed").GetValue(null);
                service.Dispose();
                Assert.Equal(disposedBefore + 1, (int)satelliteType.GetField("Disposed").GetValue(null));
            }

            Assert.False(service.IsInitialized);
            Assert.Empty(service.GetActiveSatellites());
            await Assert.ThrowsAsync<System.Net.Http.HttpRequestException>(() => new HttpGatewayClient(url).GetRawResultAsync("/probe/echo/x", null));
        }

        [Fact]
        public void A_stopped_gateway_starts_again_with_its_satellites()
        {
            var satelliteType = SatelliteType.Value;
            using var service = Started(out var url);

            service.Stop();
            Assert.Empty(service.GetActiveSatellites());
            service.Start(url);

            Assert.Same(satelliteType, service.GetActiveSatellites().Single().GetType());
        }

        private sealed class Gateway : IAutomationGatewayService
        {
            public List<string> Calls { get; } = new();
            public bool IsInitialized => false;
            public void Start(string uri) => Calls.Add("Start " + uri);
            public void Stop() => Calls.Add("Stop");
            public IEnumerable<IAutomationSatellite> GetActiveSatellites() => Enumerable.Empty<IAutomationSatellite>();
            public void Dispose() => Calls.Add("Dispose");
        }

        private sealed class ApplicationInfo : IApplicationInfoService
        {
            public bool IsCommandLine { get; set; }
        }

        private sealed class StartArguments : ICommandLineArgumentsExposer
        {
            public string[] Arguments { get; set; }
        }

        private sealed class CommandLine : ICommandLineService
        {
            public void Register(ICommandLineHandler handler) { }
            public ICommandLineExecutionContext ExecutionContext => null;
        }

        [Fact]
        public async Task The_plugin_starts_the_gateway_from_automation_start_on_the_studios_command_line_once_every_plugin_is_registered()
        {
            var locator = new Locator();
            Assert.True(new ServiceRegistry().Register(locator, null));
            Assert.Contains((typeof(IAutomationGatewayService), typeof(AutomationGatewayService), RegistrationType.Singleton), locator.Registrations);
            Assert.Contains(locator.Registrations, r => r.Service == typeof(IAutomationStartCommandLineHandler));

            var gateway = new Gateway();
            var handler = new AutomationStartCommandLineHandler(gateway);
            var arguments = new StartArguments { Arguments = new[] { "automation", "start", "--url", "http://127.0.0.1:1/" } };
            locator.Instances[typeof(ICommandLineArgumentsExposer)] = arguments;
            var applicationInfo = new ApplicationInfo { IsCommandLine = true };
            var plugin = new AutomationGatewayPlugin(applicationInfo, gateway, new CommandLine(), handler, locator);

            plugin.NotifyAllPluginServicesRegistered();
            Assert.Empty(gateway.Calls);

            applicationInfo.IsCommandLine = false;
            plugin.NotifyAllPluginServicesRegistered();
            Assert.Equal(new[] { "Start http://127.0.0.1:1/" }, gateway.Calls);

            Assert.True(await handler.TryExecute(new[] { "automation", "start", "-u", "http://127.0.0.1:2/" }, null));
            Assert.False(await handler.TryExecute(new[] { "automation", "start" }, null));
            Assert.False(await handler.TryExecute(new[] { "publish", "start", "-u", "http://127.0.0.1:3/" }, null));
            Assert.Equal("Start http://127.0.0.1:2/", gateway.Calls.Last());

            plugin.Dispose();
            plugin.Dispose();
            Assert.Equal(1, gateway.Calls.Count(c => c == "Stop"));
        }
    }
}
