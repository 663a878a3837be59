using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.Tests.Common;
using UiPath.WebService.AssemblyGeneration;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service;
using UiPath.Studio.Contracts.ActivitiesGenerator;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service.Interfaces;
using Xunit;

namespace Enterprise.Tests.P037
{
    /// <summary>
    /// The workflow project as the studio opens it: a migration moves it to another framework, it is exported as a
    /// template, and its code compiles against its web services' generated assemblies.
    /// </summary>
    public class A2_ProjectModelTests
    {
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "a2p037", "Lib");

        private static WorkflowProject ProjectFile() => new WorkflowProject
        {
            FilePath = Path.Combine(Folder, "project.json"),
            Name = "Lib",
            Description = "Invoices",
            Main = "Main.xaml",
            TargetFramework = TargetFramework.Legacy,
            OutputType = OutputType.Library,
            Dependencies = new Dictionary<string, string> { ["UiPath.System.Activities"] = "[22.10.4]" },
        };

        private static LibraryProjectModel Open(WorkflowProject file, IWebServiceFileSystem webServices = null) =>
            new LibraryProjectModel(null, new MockExtendedFileSystem(new Dictionary<string, MockFileData>()), file, null, null,
                webServices ?? new WebServiceFiles(), null, (model, unmodifiable) => new NoTreeFactory(), "Library");

        [Fact]
        public void A_migrated_project_moves_to_the_new_framework_with_the_new_dependencies_and_is_saved_where_it_is_told()
        {
            var file = ProjectFile();
            var project = Open(file);

            project.SetTargetFramework(TargetFramework.Windows, new[] { new ProjectPackage("UiPath.System.Activities", "[23.10.2]"), new ProjectPackage("UiPath.Excel.Activities", "[2.22.1]") });
            project.FilePath = Path.Combine(Folder, "Migrated", "project.json");
            project.Rename("Lib (Windows)");

            Assert.Equal(TargetFramework.Windows, project.TargetFramework);
            Assert.Equal(new[] { ("UiPath.System.Activities", "[23.10.2]"), ("UiPath.Excel.Activities", "[2.22.1]") },
                project.ReferencedPackages.Select(p => (p.Id, p.Version)));
            Assert.Equal(Path.Combine(Folder, "Migrated", "project.json"), project.FilePath);
            Assert.Equal(Path.Combine(Folder, "project.json"), file.FilePath);
            Assert.Equal("Lib (Windows)", file.Name);
        }

        [Fact]
        public void A_project_exported_as_a_template_gives_a_user_template_of_its_own_data()
        {
            var project = Open(ProjectFile());

            var template = Assert.IsType<CustomProjectTemplate>(project.ConvertToTemplate());

            Assert.Equal(("Lib", "Invoices", Folder, "Main.xaml"), (template.DefaultName, template.ProjectDescription, template.SourceFolderName, template.MainFile));
            Assert.Equal((OutputType.Library, TargetFramework.Legacy, "Library"), (template.OutputType, template.TargetFramework, template.FactoryId));
            Assert.Equal("UiPath.System.Activities", Assert.Single(template.PredefinedDependencies).Id);
            Assert.True(template.IsUserDefined);
        }

        [Fact]
        public void A_project_compiles_against_the_generated_assemblies_of_its_resolved_web_services_only()
        {
            var file = ProjectFile();
            file.WebServices.Add(new ProjectWebServiceData { Namespace = "Rates", ServiceType = "Soap", UniqueReference = "r" });
            file.WebServices.Add(new ProjectWebServiceData { Namespace = "Orders", ServiceType = "Swagger", UniqueReference = "o" });
            var project = Open(file, new WebServiceFiles("Rates"));

            Assert.Equal(new[] { Path.Combine(project.LocalDataDirectory, "WebServices", "Rates.dll") }, project.ReferencedAssemblies);
            Assert.True(project.CheckUniqueReference(file.WebServices[0]));
            file.WebServices.Add(new ProjectWebServiceData { Namespace = "Rates2", ServiceType = "Soap", UniqueReference = "R" });
            project.ReloadWebServices();
            Assert.False(project.CheckUniqueReference(file.WebServices[0]));
        }

        /// <summary>The generated assemblies of the named services are in the local data folder; the others are not.</summary>
        private sealed class WebServiceFiles : IWebServiceFileSystem
        {
            private readonly WebServiceFileManager _manager = new WebServiceFileManager();
            private readonly string[] _resolved;

            public WebServiceFiles(params string[] resolved) => _resolved = resolved;

            public Task<bool> BeginEditService(string webService, IProject project) => Task.FromResult(true);

            public string GetGeneratedAssemblyPath(ProjectWebService webService, string projectLocalFolder) =>
                _manager.GetGeneratedAssemblyPath(webService, projectLocalFolder);

            public bool IsResolved(ProjectWebService webService, string projectLocalFolder) => _resolved.Contains(webService.Namespace);

            public Task<bool> SaveServiceFilesAsync(ProjectWebService webService, string projectFolder, string projectLocalFolder, IDllWriter dllWriter) =>
                throw new NotSupportedException();
        }

        /// <summary>Builds no project tree: these jobs read the project file's data only.</summary>
        private sealed class NoTreeFactory : IWorkflowProjectItemFactory
        {
            public RootProjectItem CreateRootProjectItem() => null;

            public FileProjectItem CreateFileProjectItem(IProjectItem parent, string path) => throw new NotSupportedException();

            public FolderProjectItem CreateFolderProjectItem(IProjectItem parent, string path) => throw new NotSupportedException();

            public DependencyCollectionProjectItem CreateDependencyCollectionProjectItem(IProjectItem parent) => throw new NotSupportedException();

            public DependencyProjectItem CreateDependencyProjectItem(IProjectItem parent, ProjectPackage projectPackage) => throw new NotSupportedException();

            public DependencyProjectItem CreateDependencyProjectItem(IProjectItem parent, string packageId, string versionRange, string MinVersion, bool isResolved, string resolvedVersion) =>
                throw new NotSupportedException();

            public WebServiceProjectItem CreateWebServiceProjectItem(IProjectItem parent, IWebServiceReference projectWebService) => throw new NotSupportedException();

            public WebServiceCollectionProjectItem CreateWebServiceCollectionProjectItem(IProjectItem parent) => throw new NotSupportedException();
        }
    }
}
