using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Moq;
using UiPath.Studio.CodedWorkflow.Shared.Interfaces;
using UiPath.Studio.CodedWorkflows.Shared.Models.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetCoreWindows.Analysis;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetCoreWindows.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Analysis;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Shared.Assemblies;
using Xunit;

namespace Enterprise.Tests.P283
{
    /// <summary>The code analysis client of the project process: its workspace of the project, kept in step with the project's assemblies.</summary>
    public class OmnisharpServiceTests
    {
        private static readonly string Core = typeof(object).Assembly.Location;
        private static readonly string Linq = typeof(Enumerable).Assembly.Location;
        private static readonly string Uri = typeof(System.Uri).Assembly.Location;
        private static readonly string Xml = typeof(System.Xml.XmlDocument).Assembly.Location;

        private static IProjectAssembly Loaded(string location)
        {
            var assembly = new Mock<IProjectAssembly>();
            assembly.Setup(a => a.Assembly).Returns(AppDomain.CurrentDomain.GetAssemblies().First(a => !a.IsDynamic && a.Location == location));
            return assembly.Object;
        }

        private static async Task Until(Func<bool> done)
        {
            for (var i = 0; i < 600 && !done(); i++)
            {
                await Task.Delay(50);
            }
        }

        [Fact]
        public async Task The_workspace_starts_once_with_the_projects_code_and_its_assemblies_and_follows_their_changes()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "p283-" + Guid.NewGuid().ToString("N")));
            File.WriteAllText(Path.Combine(folder.FullName, "Main.cs"), "class Main { }");
            var buildFolder = Path.Combine(folder.FullName, ".local", "design");
            var project = new Mock<IProjectWrapper>();
            project.Setup(p => p.GetProjectPath()).Returns(folder.FullName);
            project.Setup(p => p.GetProjectName()).Returns("P");
            var container = new Mock<IProjectAssemblyContainer>();
            container.Setup(c => c.GetAssembliesAsync()).ReturnsAsync(new[] { Loaded(Core) });
            container.Setup(c => c.FrameworkAssemblies).Returns(new[] { Linq, Path.Combine(buildFolder, "P.Design.dll") });
            container.Setup(c => c.PlatformAssemblies).Returns(new IProjectAssembly[0]);
            var directories = new Mock<ICodedWorkflowDirectoryProviderService>();
            directories.Setup(d => d.GetDesignTimeBuildDirectory(folder.FullName)).Returns(buildFolder);
            var robotApi = new Mock<ISyntaxAssembliesService>();
            robotApi.Setup(r => r.LoadAndReturnRobotApiDependencies()).ReturnsAsync(new[] { Uri });
            var service = new OmnisharpService(new MockFileSystem(), project.Object, container.Object, directories.Object, robotApi.Object, () => null, Mock.Of<ISyntaxService>());
            var statuses = new List<(string, OmnisharpStatus)>();
            service.OmnisharpStatusChanged += (s, e) => statuses.Add((e.ProjectName, e.OmnisharpStatus));
            Func<IEnumerable<string>> references = () => service.Workspace.GetProject("P").MetadataReferences.OfType<PortableExecutableReference>().Select(r => r.FilePath).OrderBy(p => p);
            try
            {
                Assert.True(await service.InitializeForLanguage(folder.FullName, "P"));
                Assert.False(await service.InitializeForLanguage(folder.FullName, "P"));

                Assert.Equal(new[] { ("P", OmnisharpStatus.Started) }, statuses);
                Assert.Equal(new[] { Core, Linq, Uri }.OrderBy(p => p), references());
                Assert.Equal("Main.cs", Path.GetFileName(service.Workspace.GetProject("P").Documents.Single().FilePath));

                container.Setup(c => c.FrameworkAssemblies).Returns(new[] { Xml });
                project.Raise(p => p.ProjectDependenciesChanged += null, EventArgs.Empty);
                var expected = new[] { Core, Uri, Xml }.OrderBy(p => p).ToArray();
                await Until(() => references().SequenceEqual(expected));
                Assert.Equal(expected, references());
            }
            finally
            {
                service.Dispose();
                folder.Delete(true);
            }
        }

        [Fact]
        public async Task A_server_answer_slower_than_the_timeout_gives_the_fallback_and_a_language_other_than_CSharp_fails_to_start()
        {
            var never = new TaskCompletionSource<string>().Task;
            Assert.Equal("fallback", await OmnisharpService.Timeout<OmniSharp.Models.Request, string, string>(never, TimeSpan.FromMilliseconds(20), () => "fallback"));
            Assert.Equal("answer", await OmnisharpService.Timeout<OmniSharp.Models.Request, string, string>(Task.FromResult("answer"), TimeSpan.FromSeconds(5), () => "fallback"));

            var service = new OmnisharpService(new MockFileSystem(), Mock.Of<IProjectWrapper>(), Mock.Of<IProjectAssemblyContainer>(), Mock.Of<ICodedWorkflowDirectoryProviderService>(),
                Mock.Of<ISyntaxAssembliesService>(), () => null, Mock.Of<ISyntaxService>());
            var statuses = new List<(string, OmnisharpStatus)>();
            service.OmnisharpStatusChanged += (s, e) => statuses.Add((e.ProjectName, e.OmnisharpStatus));

            Assert.False(await service.InitializeForLanguage(Path.GetTempPath(), "P", "VB"));
            Assert.Equal(("P", OmnisharpStatus.Failed), Assert.Single(statuses));
            Assert.Null(service.SendRequest<OmniSharp.Models.Request, string>("/codecheck", new OmniSharp.Models.Request()));
        }
    }
}
