using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Studio.Activities.Api.Forms;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Forms.FormIo;
using UiPath.Studio.Forms.FormIo.Interfaces;
using UiPath.Studio.Forms.Models.EditorStates;
using UiPath.Studio.Forms.Services;
using UiPath.Studio.Forms.Shared;
using UiPath.Studio.Forms.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using Xunit;

namespace Enterprise.Tests.P183
{
    public class FormsTests
    {
        private sealed class WorkflowProject : IWorkflowProjectModel, IWorkflowProject
        {
            public string Name { get; set; }
            public UiPath.Project.ProjectData.OutputType OutputType => UiPath.Project.ProjectData.OutputType.Process;
            public UiPath.Project.ExpressionLanguage ExpressionLanguage => UiPath.Project.ExpressionLanguage.VisualBasic;
            public string DesignDataFilePath => null;
            public UiPath.Project.ProjectData.EntryPoint GetEntryPoint(string relativePath) => null;
            public void AddEntryPoint(string path, System.Guid uniqueId) { }
            public void RemoveEntryPoint(string path) { }
            public bool IsItemPathTracked(UiPath.Studio.Contracts.IProjectItem item) => false;
            public string Description { get; set; }
            public void Rename(string newName) => Name = newName;
            public IEnumerable<string> ReferencedAssemblies => Array.Empty<string>();
            public void SetTargetFramework(TargetFramework targetFramework, IEnumerable<ProjectPackage> dependencies) { }
            public IProjectTemplate ConvertToTemplate() => null;
            public bool IsTemplate { get; set; }
            public System.Collections.Generic.List<UiPath.Project.ProjectData.EntryPoint> EntryPoints { get; } = new System.Collections.Generic.List<UiPath.Project.ProjectData.EntryPoint>();
            public string ProjectDirectory => null;
            public string Directory { get; set; } = "/work/project";
            public IProjectItem Root => null;
            public string FilePath { get => Directory + "/project.json"; set { } }
            public string DisplayName => "project";
            public IProjectItem DefaultEntryPoint { get; set; }
            public IEnumerable<ProjectPackage> ReferencedPackages => Array.Empty<ProjectPackage>();
            public IEnumerable<ProjectPackage> AllPackages => ReferencedPackages;
            public void SetReferences(IEnumerable<ProjectPackage> packages) { }
            public void SetInstalledPackages(IEnumerable<ProjectPackage> packages) { }
            public TargetFramework TargetFramework => default;
            public IEnumerable<IWebServiceReference> ReferencedWebServices => Array.Empty<IWebServiceReference>();
            public void ReloadWebServices() { }
            public string LocalDataDirectory => Directory + "/.local";
            public IWebServiceReference RemoveWebService(string serviceNamespace) => null;
            public void AddWebService(IWebServiceReference webService) { }
            public IWorkflowProject InternalProject => this;
            public IReadOnlyCollection<UiPath.Project.ProjectData.ProjectEntitiesStoreData> EntitiesStores => null;
            public UiPath.Project.ProjectData.ProjectArguments Arguments { get; set; }
            public string ExecutionInstallDirectory => LocalDataDirectory + "/install";
            public string Main { get; set; }
            public string ExceptionHandlerWorkflow { get; set; }
            public UiPath.Project.ProjectData.ProjectProfile ProjectProfile => default;
            public UiPath.Project.ProjectData.RuntimeOptions RuntimeOptions { get; } = new UiPath.Project.ProjectData.RuntimeOptions();
            public UiPath.Project.ProjectData.DesignOptions DesignOptions { get; } = new UiPath.Project.ProjectData.DesignOptions();
            public UiPath.Project.ProjectData.TemplateProjectData TemplateProjectData { get; } = new UiPath.Project.ProjectData.TemplateProjectData();
            public UiPath.Project.ProjectData.PublishData PublishData { get; } = new UiPath.Project.ProjectData.PublishData();
            public System.Collections.Generic.Dictionary<string, string> Dependencies { get; } = new System.Collections.Generic.Dictionary<string, string>();
            public System.Collections.Generic.List<UiPath.Project.ProjectData.ProjectWebServiceData> WebServices { get; } = new System.Collections.Generic.List<UiPath.Project.ProjectData.ProjectWebServiceData>();
            public void AddEntitiesStore(UiPath.Project.ProjectData.ProjectEntitiesStoreData store) { }
            public UiPath.Project.ProjectData.ProjectEntitiesStoreData RemoveEntitiesStore(string serviceDocument) => null;
        }

        private sealed class ProjectService : UiPath.Studio.Contracts.FileSystem.ServiceRepository, IProjectService
        {
            public event UiPath.Shared.AsyncEventHandler<UiPath.Studio.Contracts.Desktop.ProjectEventArgs> ProjectClosing;
            public event System.EventHandler<UiPath.Studio.Contracts.Desktop.ProjectEditDeniedEventArgs> ProjectEditDenied;
            public bool CanEditProject(UiPath.Studio.Contracts.Desktop.EditProjectScopes scope = UiPath.Studio.Contracts.Desktop.EditProjectScopes.All) => true;
            public System.Threading.Tasks.Task SaveAsync(UiPath.Studio.Contracts.IProject project, object options = null) => System.Threading.Tasks.Task.CompletedTask;
            public System.Threading.Tasks.Task ReloadCurrentProject(bool force) => System.Threading.Tasks.Task.CompletedTask;
            public System.Threading.Tasks.Task RefreshBadgesAsync(System.Threading.CancellationToken cancellationToken) => System.Threading.Tasks.Task.CompletedTask;
            public System.Threading.Tasks.Task<UiPath.Studio.Contracts.IProject> CreateNewAsync(UiPath.Studio.Contracts.IProjectTemplate template) => throw new System.NotSupportedException();
            public IProjectItem GetProjectItemForDocument(IDocument document) => null;
            public string LookupProjectFile(string directory) => null;
            public event EventHandler<EventArgs> OperationExecuted;

            public IProject CurrentProject { get; set; }
            public event EventHandler ProjectOpenSecondStageCompleted;
            public event EventHandler DependenciesChanged;
            public event AsyncEventHandler<FileInfoArgs> ProjectOpening;
            public event UiPath.Shared.AsyncEventHandler<UiPath.Studio.Contracts.OperationFailedArgs<System.IO.Abstractions.FileInfoBase>> ProjectOpenFailed { add { } remove { } }
            public void RegisterFactory(object projectFactory) { }
            public event EventHandler<ProjectEventArgs> ProjectOpened;
            public event EventHandler<ProjectEventArgs> ProjectUpdating;
            public event EventHandler<ProjectEventArgs> ProjectUpdated;
            public event EventHandler<ProjectEventArgs> ProjectClosed;
        }

        private sealed class FormsRepository : IFormsRepository
        {
            public List<FormRepositoryEntry> Forms { get; } = new();
            public IEnumerable<FormRepositoryEntry> EnumerateForms(FormsSourceKind kind) => Forms;
        }

        private static FormRepositoryEntry Form(string path, string id) => new(path, new FormMetadata { Id = new FormSourceId(id), DisplayName = id });

        [Fact]
        public void A_form_file_is_written_and_read_back_and_its_metadata_is_read_alone()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.Directory.CreateDirectory("/forms");
            var serializer = new FormSerializerService(fileSystem);
            var schema = new FormFileSchema
            {
                Metadata = new FormSchemaMetadata { Id = new FormSourceId("order-form"), DisplayName = "Order", Kind = "formio" },
                DesignProperties = new FormDesignProperties { Title = "Order", Width = 640 },
                Data = Newtonsoft.Json.Linq.JToken.Parse("{\"components\":[]}"),
            };

            serializer.SerializeToFile(schema, "/forms/Order.uiform");

            var text = fileSystem.File.ReadAllText("/forms/Order.uiform");
            Assert.Contains("\"Id\": \"order-form\"", text);
            var read = serializer.DeserializeFromFile("/forms/Order.uiform");
            Assert.Equal(new FormSourceId("order-form"), read.Metadata.Id);
            Assert.Equal(640u, read.DesignProperties.Width);
            var metadata = serializer.ReadMetadata("/forms/Order.uiform");
            Assert.Equal("Order", metadata.DisplayName);
            Assert.Equal("order-form", metadata.Id.Value);
            Assert.Null(serializer.ReadMetadata(new StringReader("{\"DesignProperties\":{}}")));
            Assert.Throws<InvalidOperationException>(() => serializer.SerializeToFile(schema, ""));
        }

        [Fact]
        public void The_id_map_lists_each_forms_path_under_the_run_folder_and_refuses_a_shared_id()
        {
            var fileSystem = new MockFileSystem();
            var project = new WorkflowProject();
            var repository = new FormsRepository();
            var projects = new ProjectService { CurrentProject = project };
            var generator = new FormsIdMapGeneratorService(repository, projects, fileSystem);
            var mapPath = project.ExecutionInstallDirectory + "/FormsIdMap.json";

            repository.Forms.Add(Form(project.ExecutionInstallDirectory + "/Forms/Order/Order.uiform", "order"));
            repository.Forms.Add(Form(project.ExecutionInstallDirectory + "/Invoice.uiform", "invoice"));
            generator.Generate();
            var map = JsonConvert.DeserializeObject<Dictionary<string, string>>(fileSystem.File.ReadAllText(mapPath));
            Assert.Equal(new Dictionary<string, string> { ["order"] = "Forms/Order/Order.uiform", ["invoice"] = "Invoice.uiform" }, map);

            repository.Forms.Add(Form("/elsewhere/Copy.uiform", "order"));
            var error = Assert.Throws<RecoverableException>(generator.Generate);
            Assert.Equal(UiPath.Studio.Forms.LocalizationResources.Resources.Error_FailedToInitializeBrowser, error.Message);
            var duplicate = Assert.IsType<RecoverableException>(error.InnerException);
            Assert.Equal(UiPath.Studio.Forms.LocalizationResources.Resources.Error_FailedGenerateFormsExecutionData_DuplicateIds, duplicate.Message);
            Assert.Contains("/elsewhere/Copy.uiform", duplicate.ErrorDetails);

            repository.Forms.Clear();
            generator.Generate();
            Assert.False(fileSystem.File.Exists(mapPath));

            projects.CurrentProject = null;
            generator.Generate();
            projects.CurrentProject = new Other();
            Assert.Throws<NotSupportedException>(generator.Generate);
        }

        private sealed class Other : IProject
        {
            public string Description { get => null; set { } }
            public void Rename(string newName) { }
            public System.Collections.Generic.IEnumerable<string> ReferencedAssemblies => new string[0];
            public void SetTargetFramework(UiPath.Shared.TargetFramework targetFramework, System.Collections.Generic.IEnumerable<UiPath.Studio.Contracts.Packaging.ProjectPackage> dependencies) { }
            public IProjectTemplate ConvertToTemplate() => null;
            public bool IsTemplate => false;
            public string DesignDataFilePath => null;
            public UiPath.Project.ProjectData.EntryPoint GetEntryPoint(string relativePath) => null;
            public void AddEntryPoint(string path, System.Guid uniqueId) { }
            public void RemoveEntryPoint(string path) { }
            public bool IsItemPathTracked(UiPath.Studio.Contracts.IProjectItem item) => false;
            public IProjectItem Root => null;

            public string Directory => "/other";
            public string FilePath { get => null; set { } }
            public string DisplayName => null;
            public IProjectItem DefaultEntryPoint { get; set; }
            public IEnumerable<ProjectPackage> ReferencedPackages => null;
            public IEnumerable<ProjectPackage> AllPackages => null;
            public void SetReferences(IEnumerable<ProjectPackage> packages) { }
            public void SetInstalledPackages(IEnumerable<ProjectPackage> packages) { }
            public TargetFramework TargetFramework => default;
            public IEnumerable<IWebServiceReference> ReferencedWebServices => null;
            public void ReloadWebServices() { }
            public string LocalDataDirectory => null;
            public IWebServiceReference RemoveWebService(string serviceNamespace) => null;
            public void AddWebService(IWebServiceReference webService) { }
        }

        private sealed class SaveDialog : IDialogService
        {
            public bool? Answer { get; set; }
            public string Path { get; set; }
            public string Title { get; private set; }
            public string InitialPath { get; private set; }
            public PersistenceOptions Offered { get; private set; }
            public bool? ShowSelectFolderDialog(string title, string selectionPath, out string selectedPath) => throw new NotSupportedException();
            public void RegisterPrompter(IPrompter prompter) => throw new NotSupportedException();
            public bool ShowPrompt(IPromptable promptable) => throw new NotSupportedException();
            public bool? ShowOpenDialog(string title, IEnumerable<PersistenceOptions> options, out PersistenceOptions selectedOptions, out string[] files, string initialDirectory = null) => throw new NotSupportedException();
            public bool? ShowSaveDialog(string title, IEnumerable<PersistenceOptions> options, out PersistenceOptions selectedOptions, out string savePath, string initialPath = null)
            {
                Title = title;
                InitialPath = initialPath;
                foreach (var option in options) Offered = option;
                selectedOptions = Offered;
                savePath = Path;
                return Answer;
            }
        }

        private sealed class FormIoFactory : IFormIoFactory
        {
            public PersistenceOptions GetOpenOptions() => new() { FileDescription = "Forms", Filters = new[] { ".uiform" } };
        }

        [Fact]
        public void A_new_form_is_placed_in_a_folder_named_after_the_chosen_file()
        {
            var fileSystem = new MockFileSystem();
            var dialog = new SaveDialog { Answer = true, Path = "/work/project/Order.uiform" };
            var prompter = new FormIoPrompter(dialog, new FormIoFactory(), new ProjectService { CurrentProject = new WorkflowProject() }, fileSystem);
            var template = new FormIoDocumentTemplate { UniqueId = "formio", TemplateName = "Form" };

            Assert.True(template.TryHandlePrompter(prompter));

            Assert.Equal("/work/project/NewForm.uiform", dialog.InitialPath);
            Assert.Equal("New form", dialog.Title);
            Assert.Equal(".uiform", dialog.Offered.Filters[0]);
            Assert.Equal("/work/project/Order/Order.uiform", template.Destination);
            Assert.True(template.Result);
            Assert.True(fileSystem.Directory.Exists("/work/project/Order"));

            var copy = (FormIoDocumentTemplate)template.Clone();
            Assert.Equal(template.Destination, copy.Destination);
            Assert.Equal(template, copy);
            Assert.NotEqual(template, new FormIoDocumentTemplate { UniqueId = "other" });

            var cancelled = new FormIoDocumentTemplate();
            dialog.Answer = false;
            Assert.True(cancelled.TryHandlePrompter(prompter));
            Assert.False(cancelled.Result);
            Assert.Null(cancelled.Destination);
            Assert.False(cancelled.TryHandlePrompter(new OtherPrompter()));
        }

        private sealed class OtherPrompter : IPrompter
        {
        }

        private sealed class Environment : IEnvironment
        {
            public int CurrentManagedThreadId => System.Environment.CurrentManagedThreadId;
        }

        private class State
        {
            public List<string> Log { get; } = new();
        }

        private sealed class Editing : State, IHasAdvanceState, IDisposable
        {
            private readonly string _name;
            private readonly List<string> _log;
            public Editing(string name, List<string> log) { _name = name; _log = log; }
            public void Advance() => _log.Add("advance " + _name);
            public void Dispose() => _log.Add("dispose " + _name);
        }

        [Fact]
        public async Task Editor_states_stack_on_their_thread_advance_when_current_and_are_disposed_when_dropped()
        {
            var log = new List<string>();
            var initial = new State();
            var manager = new StateManager<State>(initial, new Environment());
            var first = new Editing("first", log);
            var second = new Editing("second", log);
            var third = new Editing("third", log);

            manager.PushState(first);
            manager.PushState(second);
            Assert.Throws<InvalidOperationException>(() => manager.ReplaceState(first, third));
            Assert.Throws<InvalidOperationException>(() => manager.ReplaceState(initial, third));
            manager.ReplaceState(second, third);
            Assert.Same(third, manager.CurrentState);

            manager.RevertToState<Editing>();
            Assert.Same(first, manager.CurrentState);
            Assert.Equal(new[] { "advance first", "advance second", "dispose second", "advance third", "dispose third" }, log);

            await Task.Factory.StartNew(() => Assert.Throws<InvalidOperationException>(() => manager.PushState(second)), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            Assert.Equal(new State[] { initial, first }, manager.StateStack);
        }
    }
}
