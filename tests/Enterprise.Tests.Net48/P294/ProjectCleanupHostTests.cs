using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.ProjectCleanup;
using UiPath.Studio.ProjectCleanup.Host;
using Xunit;
using ExpressionCompilers = UiPath.Studio.Plugin.Workflow.CodeAnalysis.ExpressionCompiler;
using IExpressionCompiler = UiPath.Studio.Plugin.Workflow.CodeAnalysis.Interfaces.IExpressionCompiler;
using ServiceRegistry = UiPath.Studio.ProjectCleanup.Host.ServiceRegistry;

namespace Enterprise.Tests.P294
{
    public class ProjectCleanupHostTests
    {
        private sealed class RecordingProcessService : IProcessService
        {
            private readonly IProcessService _processService = new UiPath.Studio.Ipc.Shared.Wrappers.ProcessService();

            public List<int> Started { get; } = new List<int>();

            public IProcess GetProcessById(int processId)
            {
                Started.Add(processId);
                return _processService.GetProcessById(processId);
            }

            public IProcess GetCurrentProcess() => _processService.GetCurrentProcess();
        }

        private static CleanupServiceProxy Proxy(TargetFramework targetFramework, IProcessService processService, List<string> logged, string dataBaseEndpoint = null)
        {
            var project = new Mock<IWorkflowProjectModel>();
            project.SetupGet(p => p.FilePath).Returns(Path.Combine(Path.GetTempPath(), "project.json"));
            project.SetupGet(p => p.ReferencedAssemblies).Returns(new[] { typeof(ProjectCleanupHostTests).Assembly.Location });
            project.SetupGet(p => p.TargetFramework).Returns(targetFramework);
            project.SetupGet(p => p.ExpressionLanguage).Returns(ExpressionLanguage.CSharp);
            var logger = new Mock<IOutputLoggerService>();
            logger.Setup(l => l.Log(It.IsAny<LogEventArgs>())).Callback<LogEventArgs>(e => logged.Add(e.Message));
            return new CleanupServiceProxy(project.Object, dataBaseEndpoint, Mock.Of<IWorkflowCleanupFactory>(), new FileSystem(), logger.Object, processService);
        }

        private static (int ExitCode, string Output) Run(string arguments)
        {
            var exe = Path.Combine(AppContext.BaseDirectory, "UiPath.Studio.ProjectCleanup.Host.exe");
            var start = new ProcessStartInfo("mono", $"\"{exe}\" {arguments}") { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var program = Process.Start(start))
            {
                var output = program.StandardOutput.ReadToEndAsync();
                var error = program.StandardError.ReadToEndAsync();
                MonoExit.Exited(program, 60000);
                return (program.ExitCode, output.Result + error.Result);
            }
        }

        [Fact]
        public async Task The_program_serves_cleanup_requests_on_its_endpoint()
        {
            var endpoint = "p294-" + Guid.NewGuid().ToString("N");
            var exe = Path.Combine(AppContext.BaseDirectory, "UiPath.Studio.ProjectCleanup.Host.exe");
            var start = new ProcessStartInfo("mono", $"\"{exe}\" -e {endpoint} -x CSharp") { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var program = Process.Start(start))
            {
                try
                {
                    await Task.Delay(1500);
                    var factory = new ProjectCleanupHostIpcFactory("Studio", null, ExpressionLanguage.CSharp, null, null,
                        new IpcFactoryBaseServices(new FileSystem(), new UiPath.Studio.Ipc.Shared.Wrappers.ProcessService()));
                    var host = await factory.CreateProxy(endpoint, ownsRemoteProcess: false);

                    var done = host.StartProjectCleanup(new ProjectCleanupHostServerInitArgs
                    {
                        ProjectPath = Path.Combine(Path.GetTempPath(), "project.json"),
                        Assemblies = new[] { typeof(ProjectCleanupHostTests).Assembly.Location, "/no/such/Assembly.dll" },
                        Workflows = new string[0],
                    });

                    Assert.Same(done, await Task.WhenAny(done, Task.Delay(30000)));
                    await done;
                    Assert.False(program.HasExited);
                }
                catch (Exception e)
                {
                    if (!program.HasExited) program.Kill();
                    throw new Exception(program.StandardOutput.ReadToEnd() + program.StandardError.ReadToEnd(), e);
                }
                program.Kill();
            }
        }

        [Fact]
        public async Task A_host_missing_from_the_frameworks_folder_is_named_with_the_folder_searched()
        {
            var processes = new RecordingProcessService();

            var error = await Assert.ThrowsAsync<Exception>(() => Proxy(TargetFramework.Windows, processes, new List<string>()).CleanupWorkflowsAsync(new[] { "Main.xaml" }));

            var folder = Path.Combine(Path.GetDirectoryName(typeof(CleanupServiceProxy).Assembly.Location), "net6.0-windows7.0");
            Assert.Equal(string.Format(UiPath.Studio.ProjectCleanup.Host.LocalizationResources.Strings.BinaryNotFound, "UiPath.Studio.ProjectCleanup.Host.exe", folder), error.Message);
            Assert.Empty(processes.Started);
        }

        [Fact]
        public async Task A_request_ends_when_the_host_ends_before_serving()
        {
            // The host waits 30 s for a database server that nobody serves, then ends; the studio's connect gives up
            // after its request timeout (40 s) and the request fails instead of waiting for ever.
            var request = Proxy(TargetFramework.Legacy, new RecordingProcessService(), new List<string>(), "p294-nobody-" + Guid.NewGuid().ToString("N"))
                .CleanupWorkflowsAsync(new[] { "Main.xaml" });

            Assert.Same(request, await Task.WhenAny(request, Task.Delay(90000)));
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => request);
            Assert.Equal("Failed to initialize the process", error.Message);
        }

        [Fact]
        public void The_program_needs_an_endpoint_and_a_known_expression_language()
        {
            var noEndpoint = Run("");
            var badLanguage = Run("-e p294-none -x Cobol");

            Assert.Equal(0, noEndpoint.ExitCode);
            Assert.Contains("Required option 'e, endpoint' is missing.", noEndpoint.Output);
            Assert.Contains("Option 'x, expression_language' is defined with a bad format.", badLanguage.Output);
        }

        [Theory]
        [InlineData(ExpressionLanguage.VisualBasic, typeof(ExpressionCompilers.VisualBasicExpressionCompiler))]
        [InlineData(ExpressionLanguage.CSharp, typeof(ExpressionCompilers.CSharpExpressionCompiler))]
        public void The_host_compiles_expressions_in_the_projects_language(ExpressionLanguage language, Type compiler)
        {
            var serviceLocator = ServiceLocator.New();

            ServiceRegistry.Register(serviceLocator, language);

            Assert.IsType(compiler, serviceLocator.ResolveType<IExpressionCompiler>());
        }

        [Fact]
        public void The_database_connection_and_the_cleanup_share_one_binary_serialized_adapter()
        {
            var serviceLocator = ServiceLocator.New();
            ServiceRegistry.Register(serviceLocator, ExpressionLanguage.CSharp);

            serviceLocator.ResolveType<IEstablishDataBaseConnectionService>();
            var adapter = Assert.IsType<DataBaseServerAdapter>(serviceLocator.ResolveType<IDataBaseAdapter>());

            Assert.True(adapter.UseBinarySerializer);
            Assert.Same(adapter, serviceLocator.ResolveType<IDataBaseQueryService>());
            Assert.Same(adapter, serviceLocator.ResolveType<DataBaseServerAdapter.Factory>()(false));
            Assert.NotNull(serviceLocator.ResolveType<IProjectCleanupHostIpcService>());
        }

        [Fact]
        public async Task The_host_attaches_to_the_process_that_started_it_when_told_its_id()
        {
            var monitor = new Mock<IParentProcessMonitor>();
            var service = new ProjectCleanupHostIpcService(m => new UiPath.Studio.Ipc.Shared.Wrappers.CoreIpcMessageWrapper<HandshakeArgs>(m),
                monitor.Object, Mock.Of<ICleanupService>(), Mock.Of<IAssemblyResolver>());

            Assert.True(await service.Handshake(new UiPath.CoreIpc.Message<HandshakeArgs>(new HandshakeArgs())));
            monitor.Verify(m => m.Attach(It.IsAny<int>()), Times.Never);
            Assert.True(await service.Handshake(new UiPath.CoreIpc.Message<HandshakeArgs>(new HandshakeArgs { ParentProcessId = 4242 })));
            monitor.Verify(m => m.Attach(4242), Times.Once);
        }

        [Fact]
        public async Task A_cleanup_request_loads_the_assemblies_before_the_workflows_are_cleaned_each_by_its_own_cleanup()
        {
            var steps = new List<string>();
            var resolver = new Mock<IAssemblyResolver>();
            resolver.Setup(r => r.LoadAssemblies(It.IsAny<IEnumerable<string>>())).Callback<IEnumerable<string>>(a => steps.Add("load " + string.Join(",", a)));
            var factory = new Mock<IWorkflowCleanupFactory>();
            factory.Setup(f => f.Create()).Returns(() =>
            {
                var cleanup = new Mock<IWorkflowCleanup>();
                var cleaned = 0;
                cleanup.Setup(c => c.Clean(It.IsAny<string>(), It.IsAny<CancellationToken>()))
                    .Returns<string, CancellationToken>((w, _) => { steps.Add($"clean {w} ({++cleaned})"); return Task.CompletedTask; });
                return cleanup.Object;
            });
            var service = new ProjectCleanupHostIpcService(null, null, new CleanupService(factory.Object), resolver.Object);

            await service.StartProjectCleanup(new ProjectCleanupHostServerInitArgs { Assemblies = new[] { "A.dll" }, Workflows = new[] { "Main.xaml", "Sub.xaml" } });

            Assert.Equal(new[] { "load A.dll", "clean Main.xaml (1)", "clean Sub.xaml (1)" }, steps);
        }

        [Fact]
        public void An_assembly_that_fails_to_load_is_skipped_and_the_others_still_load()
        {
            var folder = Path.Combine(Path.GetTempPath(), "p294-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var broken = Path.Combine(folder, "Broken.dll");
                File.WriteAllText(broken, "not an assembly");
                var good = typeof(Moq.Mock).Assembly.Location;

                new AssemblyResolver().LoadAssemblies(new[] { broken, good });

                Assert.Contains(System.Runtime.Loader.AssemblyLoadContext.Default.Assemblies, a => !a.IsDynamic && a.Location == good);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task An_adapter_connects_once_and_needs_a_started_host()
        {
            var factory = new Mock<IProjectCleanupHostIpcFactory>();
            factory.Setup(f => f.CreateProxy("p294", "Host.exe", false)).ReturnsAsync(Mock.Of<IProjectCleanupHostIpcService>());
            var adapter = new ProjectCleanupHostServerAdapter(true, (name, callback, observer) => factory.Object);

            var notStarted = await Assert.ThrowsAsync<InvalidOperationException>(() => adapter.ConnectToServer("p294", "Studio", "Host.exe", false));
            var again = await Assert.ThrowsAsync<InvalidOperationException>(() => adapter.ConnectToServer("p294", "Studio", "Host.exe", false));

            Assert.Equal("Failed to initialize the process", notStarted.Message);
            Assert.Equal("Adapter already initialized", again.Message);
        }
    }
}
