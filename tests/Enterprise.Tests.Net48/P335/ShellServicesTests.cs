using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using Newtonsoft.Json.Linq;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.Interop.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Services;
using UiPath.Studio.Shell.WebProjects.Services;
using Xunit;

namespace Enterprise.Tests.P335
{
    /// <summary>The shell's services: project copy, web compatibility, settings, database handoff, the installer hooks' Office tool.</summary>
    public class ShellServicesTests
    {
        private static CurrentProjectOperationsService Operations(MockFileSystem fileSystem, Mock<IDocumentService> documents)
            => new CurrentProjectOperationsService(new WorkflowProjectRepository(fileSystem), documents.Object, fileSystem, () => Mock.Of<IOpenCloseCommandsService>());

        private static IProject Project(string directory) => Mock.Of<IProject>(p =>
            p.Directory == directory && p.DisplayName == "Copy" && p.Description == "The copy" && p.IsTemplate == true);

        [Fact]
        public async Task A_project_copy_saves_the_documents_leaves_out_hidden_and_local_data_and_names_only_the_copy()
        {
            var fileSystem = new MockFileSystem();
            const string source = "{\"name\":\"Original\",\"description\":\"first\",\"dependencies\":{\"UiPath.System.Activities\":\"[23.10.0]\"},"
                + "\"entryPoints\":[{\"filePath\":\"Main.xaml\",\"input\":[{\"name\":\"in1\"}]}]}";
            fileSystem.AddFile("/src/project.json", new MockFileData(source));
            fileSystem.AddFile("/src/Main.xaml", new MockFileData("<Activity />") { Attributes = FileAttributes.ReadOnly });
            fileSystem.AddFile("/src/.local/cache.db", new MockFileData("x"));
            fileSystem.AddFile("/src/secret.txt", new MockFileData("x") { Attributes = FileAttributes.Hidden });
            var documents = new Mock<IDocumentService>();
            documents.Setup(d => d.SaveAll()).Returns(Task.CompletedTask);

            await Operations(fileSystem, documents).CopyProjectTo(Project("/src"), "/copy");

            documents.Verify(d => d.SaveAll(), Times.Once);
            Assert.True(fileSystem.File.Exists("/copy/Main.xaml"));
            Assert.False(fileSystem.File.GetAttributes("/copy/Main.xaml").HasFlag(FileAttributes.ReadOnly));
            Assert.False(fileSystem.Directory.Exists("/copy/.local"));
            Assert.False(fileSystem.File.Exists("/copy/secret.txt"));
            var copy = JObject.Parse(fileSystem.File.ReadAllText("/copy/project.json"));
            Assert.Equal("Copy", (string)copy["name"]);
            Assert.Equal("The copy", (string)copy["description"]);
            Assert.True((bool)copy["isTemplate"]);
            Assert.Equal("[23.10.0]", (string)copy["dependencies"]["UiPath.System.Activities"]);
            Assert.Equal("in1", (string)copy["entryPoints"][0]["input"][0]["name"]);
            Assert.Equal(source, fileSystem.File.ReadAllText("/src/project.json"));
        }

        [Fact]
        public async Task A_project_copy_into_an_existing_folder_is_refused_and_the_folder_kept()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddFile("/src/project.json", new MockFileData("{\"name\":\"Original\"}"));
            fileSystem.AddFile("/copy/keep.txt", new MockFileData("mine"));
            var documents = new Mock<IDocumentService>();
            documents.Setup(d => d.SaveAll()).Returns(Task.CompletedTask);

            await Assert.ThrowsAsync<RecoverableException>(() => Operations(fileSystem, documents).CopyProjectTo(Project("/src"), "/copy"));

            Assert.Equal("mine", fileSystem.File.ReadAllText("/copy/keep.txt"));
            Assert.False(fileSystem.File.Exists("/copy/project.json"));
        }

        [Fact]
        public async Task A_copy_of_an_unchanged_file_is_sent_as_an_add_and_its_original_is_kept()
        {
            var tracker = new WebProjectChangesTracker(Mock.Of<UiPath.Studio.Contracts.Desktop.IProjectService>(), new MockFileSystem());
            var folders = new[] { "/p" };

            var operations = await tracker.GetUpdateOperations(new Dictionary<string, string> { ["/p/Main.xaml"] = "h" }, folders,
                new Dictionary<string, string> { ["/p/Main.xaml"] = "h", ["/p/Copy.xaml"] = "h" }, folders, "/p");

            var add = Assert.Single(operations);
            Assert.Equal((UiPath.Studio.Shell.WebProjects.Models.ProjectBulkUpdateOperationType.Add, "/p/Copy.xaml"), (add.Operation, add.LocalResourcePath));
        }

        private static IWorkflowProjectModel Workflow(OutputType outputType, TargetFramework framework, bool isTemplate = false,
            ExpressionLanguage language = ExpressionLanguage.VisualBasic)
            => Mock.Of<IWorkflowProjectModel>(p => p.OutputType == outputType && p.TargetFramework == framework && p.IsTemplate == isTemplate
                && p.ExpressionLanguage == language);

        [Fact]
        public void Only_workflow_processes_off_the_legacy_framework_go_to_the_web_and_templates_and_CSharp_stay_out()
        {
            var validator = new ProjectWebCompatibilityValidator();

            Assert.Equal(strings.WebProject_IncompatibleProject, validator.Validate(Mock.Of<IProject>()));
            Assert.Equal(strings.WebProject_IncompatibleOutputType, validator.Validate(Workflow(OutputType.Library, TargetFramework.Portable)));
            Assert.Equal(strings.WebProject_IncompatibleTargetFramework, validator.Validate(Workflow(OutputType.Process, TargetFramework.Legacy)));
            Assert.Null(validator.Validate(Workflow(OutputType.Process, TargetFramework.Portable)));

            Assert.False(validator.HasCoreCompatibility(Workflow(OutputType.Process, TargetFramework.Portable, isTemplate: true)));
            Assert.True(validator.HasCoreCompatibility(Workflow(OutputType.Process, TargetFramework.Windows)));
            Assert.False(validator.HasOpenCompatibility(Workflow(OutputType.Process, TargetFramework.Windows)));
            Assert.False(validator.HasOpenCompatibility(Workflow(OutputType.Process, TargetFramework.Portable, language: ExpressionLanguage.CSharp)));
            Assert.True(validator.HasOpenCompatibility(Workflow(OutputType.Process, TargetFramework.Portable)));
        }

        public sealed class Recent
        {
            public string Projects { get; set; }
        }

        [Fact]
        public void Settings_are_kept_in_the_settings_file_per_type_or_key_and_a_missing_one_is_new()
        {
            var fileSystem = new MockFileSystem();
            var paths = Mock.Of<IPathConstants>(p => p.SettingsFilePath == "/product/Studio.settings");

            var settings = new SettingsService(fileSystem, paths);
            Assert.Null(settings.GetSettingObject<Recent>().Projects);
            settings.SetSettingObject(new Recent { Projects = "a;b" });
            settings.SetSettingObject(new Recent { Projects = "c" }, "Development");

            var again = new SettingsService(fileSystem, paths);
            Assert.Equal("a;b", again.GetSettingObject<Recent>().Projects);
            Assert.Equal("c", again.GetSettingObject<Recent>("Development").Projects);
            Assert.Null(again.GetSettingObject<Recent>("Business").Projects);
        }

        private sealed class Borrower : IProcess
        {
            public int Id => 42;
            public bool HasExited { get; set; }
            public bool EnableRaisingEvents { get; set; }
            public string MainModuleFileName => "terminal.exe";
            public event EventHandler Exited;
            public void Exit() => Exited?.Invoke(this, EventArgs.Empty);
            public void Kill() { }
            public void Dispose() { }
        }

        private sealed class Executor : IExclusiveDatabaseAccessExecutor
        {
            public bool Held { get; private set; }

            public async Task<T> ExecuteWithExclusiveDatabaseAccess<T>(Func<Task<T>> action, CancellationToken cancellationToken)
            {
                Held = true;
                try
                {
                    return await action();
                }
                finally
                {
                    Held = false;
                }
            }
        }

        [Fact]
        public async Task The_database_is_handed_to_the_borrower_until_it_releases_it_or_exits()
        {
            var borrower = new Borrower();
            var executor = new Executor();
            var lifecycle = new StudioLifecycleService(() => executor, Mock.Of<IProcessService>(s => s.GetProcessById(42) == borrower));

            Assert.True(await lifecycle.AcquireDatabaseAccess("h1", 42));
            Assert.True(executor.Held);
            Assert.False(await lifecycle.AcquireDatabaseAccess("h1", 7));
            Assert.True(await lifecycle.ReleaseDatabaseAccess("h1"));
            Assert.False(executor.Held);
            Assert.True(await lifecycle.ReleaseDatabaseAccess("h1"));

            Assert.True(await lifecycle.AcquireDatabaseAccess("h2", 42));
            borrower.Exit();
            Assert.True(await lifecycle.ReleaseDatabaseAccess("h2"));
            Assert.False(executor.Held);

            borrower.HasExited = true;
            Assert.False(await lifecycle.AcquireDatabaseAccess("h3", 42));
        }

        [Fact]
        public async Task No_handoff_without_an_id_or_a_database_executor()
        {
            var lifecycle = new StudioLifecycleService(() => null, Mock.Of<IProcessService>());

            await Assert.ThrowsAsync<ArgumentException>(() => lifecycle.AcquireDatabaseAccess(" ", 42));
            await Assert.ThrowsAsync<ArgumentNullException>(() => lifecycle.AcquireDatabaseAccess(null, 42));
            Assert.False(await lifecycle.AcquireDatabaseAccess("h1", 42));
        }

        [Fact]
        public void The_Excel_add_in_is_repaired_and_removed_by_the_Office_extensions_tool_beside_the_studio()
        {
            var launcher = new Mock<IAppLauncherService>();
            var tools = new ToolsService(launcher.Object);
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            var tool = Path.Combine(folder, "UiPath.Integration.OfficeExtensions.exe");

            tools.RepairExcelAddIn();
            tools.RemoveExcelAddIn();

            launcher.Verify(l => l.LaunchApplication(tool, folder, $"-ExcelAddin -StudioPath \"{folder}\" -RepairOnly true"));
            launcher.Verify(l => l.LaunchApplication(tool, folder, $"-ExcelAddin -StudioPath \"{folder}\" -Remove true"));
        }

        private sealed class Held : IDisposable
        {
            public bool Disposed { get; private set; }
            public void Dispose() => Disposed = true;
        }

        [Fact]
        public void The_update_checks_container_disposes_what_it_built_but_not_what_it_was_given_and_tries_unregistered_services()
        {
            var given = new Held();
            Held built;
            using (var locator = UiPath.Studio.App.ServiceLocator.ServiceLocator.New())
            {
                locator.RegisterType<Held>();
                locator.RegisterInstance<IDisposable>(given);
                built = locator.ResolveType<Held>();
                Assert.Null(locator.TryResolveType<IExclusiveDatabaseAccessExecutor>());
            }

            Assert.True(built.Disposed);
            Assert.False(given.Disposed);
        }
    }
}
