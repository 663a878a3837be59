using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Models;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Services;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.Services.FindReferences;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.ObjectBrowser.Governance;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Platform.Interfaces;
using UiPath.Studio.ObjectBrowser.SourceControl.Services;
using UiPath.Studio.ObjectBrowser.Validation;
using UiPath.Studio.ObjectBrowser.ViewModels.Validation;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using Xunit;

namespace Enterprise.Tests.P167
{
    /// <summary>
    /// The object browser's plain jobs: the references of its objects in the project's workflows, the
    /// project references tree, the duplicate check of project validation and its name rules, the edit
    /// backup, what a publish takes, the source control access to an object's folder and the usage counts.
    /// </summary>
    public class ObjectBrowserTests
    {
        private static readonly string Project = Path.Combine(Path.GetTempPath(), "p167", "Invoices");

        private static LibrarySourceModel Source(string name, bool readOnly = false) =>
            new LibrarySourceModel { Id = name, Name = name, DisplayName = name, FolderPath = Path.Combine(Project, name), ReadOnly = readOnly };

        private static ObjectModel Obj(string reference, string name, string type = "Element", string id = null, string parentRef = null) =>
            new ObjectModel(reference, name, type, null, parentRef, id ?? reference);

        private static Mock<IProjectService> ProjectService()
        {
            var project = new Mock<IProject> { DefaultValue = DefaultValue.Mock };
            project.Setup(p => p.Directory).Returns(Project);
            project.Setup(p => p.DisplayName).Returns("Invoices");
            var service = new Mock<IProjectService>();
            service.Setup(s => s.CurrentProject).Returns(project.Object);
            return service;
        }

        /// <summary>The database server's answer: each chunk handed to the call's callback in turn.</summary>
        private sealed class QueryService : IDataBaseQueryService
        {
            private readonly List<QueryObjectReferencesResult>[] _chunks;

            public QueryService(params List<QueryObjectReferencesResult>[] chunks) => _chunks = chunks;

            public QueryObjectReferencesArgs Asked { get; private set; }

            public bool IsAvailble => true;

            public Task Query<TArgs, TResult>(TArgs args, DataBaseServiceCallArgs<TResult> callArgs)
            {
                Asked = args as QueryObjectReferencesArgs;
                foreach (var chunk in _chunks)
                {
                    ((DataBaseServiceCallArgs<QueryObjectReferencesResult>)(object)callArgs).OnResultChunkReceived(chunk);
                }

                return Task.CompletedTask;
            }
        }

        private static QueryObjectReferencesResult Found(string workflow, params (string ObjectId, string ActivityId, string[] Content)[] refs) =>
            new QueryObjectReferencesResult
            {
                InvokerFileName = workflow,
                References = refs.Select(r => new ObjectReference
                {
                    ObjectId = r.ObjectId,
                    SupportedContent = r.Content,
                    Activity = new ActivityReference { Id = r.ActivityId, DisplayName = "Click " + r.ActivityId, ParentNames = new List<string> { "Do", "Main" } }
                }).ToList()
            };

        [Fact]
        public async Task Find_references_looks_for_the_objects_and_their_aliases_and_lists_each_activity_by_workflow_with_its_path_from_the_root()
        {
            var shell = new Mock<IObjectBrowserShellService>();
            shell.Setup(s => s.GetReferenceAliases(It.Is<string[]>(r => r.Single() == "obj1"), false, It.IsAny<CancellationToken>())).ReturnsAsync(new[] { "pkg/obj1" });
            var query = new QueryService(
                new List<QueryObjectReferencesResult> { Found("Main.xaml", ("obj1", "a1", null)) },
                new List<QueryObjectReferencesResult> { Found("Main.xaml", ("obj1", "a2", null), ("pkg/obj1", "a3", null)) });
            var service = new FindObjectReferencesService(ProjectService().Object, new MockFileSystem(), query, () => shell.Object);

            var found = await service.FindReferencesAsync(new FindObjectReferencesArgs("obj1"), CancellationToken.None);

            Assert.Equal(new[] { "obj1", "pkg/obj1" }, query.Asked.References);
            var main = Path.Combine(Project, "Main.xaml");
            // The later chunk for the same workflow stands in place of the first.
            var activities = Assert.Single(found, pair => pair.Key == main).Value;
            Assert.Equal(new[] { "Click a2", "Click a3" }, activities.Select(a => a.Name));
            Assert.All(activities, a => Assert.Equal("Main > Do", a.Description));
            Assert.All(activities, a => Assert.Equal(main, a.FilePath));
        }

        [Fact]
        public async Task Project_references_tree_groups_activities_by_workflow_and_folder_with_the_objects_found_missing_or_not_chosen()
        {
            var local = Source("local");
            var app = Obj("app", "App", "App");
            var button = Obj("button", "Button", parentRef: "app");
            var shell = new Mock<IObjectBrowserShellService>();
            shell.Setup(s => s.GetLibrarySources()).Returns(new[] { local });
            shell.Setup(s => s.GetObjectsAsync(local, null)).ReturnsAsync(new[] { app });
            shell.Setup(s => s.GetObjectsAsync(local, app)).ReturnsAsync(new[] { button });
            shell.Setup(s => s.GetObjectsAsync(local, button)).ReturnsAsync(Array.Empty<ObjectModel>());
            // The package's name of the field stands for the button.
            shell.Setup(s => s.GetReferenceAliases(It.Is<string[]>(r => r[0] == "button"), false, It.IsAny<CancellationToken>())).ReturnsAsync(new[] { "pkg:button" });
            shell.Setup(s => s.GetContent("Click")).Returns(new ContentModel { DisplayName = "Click target" });
            var query = new QueryService(new List<QueryObjectReferencesResult>
            {
                Found(Path.Combine("Flows", "Pay.xaml"), ("pkg:button", "a1", null), ("pkg:button", "a1", null)),
                Found("Main.xaml", ("pkg:button", "a2", null), ("gone", "a2", null), ("EmptyObjectReference", "a3", new[] { "Click" })),
                // An activity with no object chosen and no content is no reference: its folder goes.
                Found(Path.Combine("Old", "Unused.xaml"), ("EmptyObjectReference", "a4", null)),
            });
            var projectService = ProjectService();
            var findReferences = new FindObjectReferencesService(projectService.Object, new MockFileSystem(), query, () => shell.Object);
            var enumerator = new ProjectActivitiesEnumerator(findReferences, new MockFileSystem(), projectService.Object, shell.Object);

            var tree = await enumerator.GetProjectReferences(CancellationToken.None);

            Assert.Equal("Invoices", tree.Name);
            var flows = Assert.Single(tree.Folders);
            Assert.Equal("Flows", flows.Name);
            Assert.Equal(PathNodeStatus.AllValid, flows.Status);
            var pay = Assert.Single(flows.Workflows);
            Assert.Equal("Button", Assert.Single(pay.Activities).ObjectReferences.First().Name);

            var main = Assert.Single(tree.Workflows);
            Assert.Equal("Main.xaml", main.Name);
            Assert.Null(main.Status);
            var mixed = main.Activities.First();
            Assert.Null(mixed.Status);
            Assert.Equal(new[] { "Valid", "Missing" }, mixed.ObjectReferences.Select(r => r.Status.ToString()));
            var contentOnly = main.Activities.Last();
            Assert.Equal(ActivityReferenceStatus.ContentAvailable, contentOnly.Status);
            Assert.Equal(ActivityObjectReferenceStatus.Empty, Assert.Single(contentOnly.ObjectReferences).Status);
            Assert.Equal("Click target", Assert.Single(contentOnly.SupportedContent).Name);
            Assert.Equal(PathNodeStatus.SomeValid, tree.Status);
        }

        private static (ObjectBrowserValidator Validator, List<ErrorSource> Errors) Validator(LibrarySourceModel local, ObjectModel[] localObjects,
            params (LibrarySourceModel Source, Func<ObjectModel[]> Objects)[] packages)
        {
            var shell = new Mock<IObjectBrowserShellService>();
            shell.As<IObjectBrowserService>().Setup(s => s.IsSupported()).Returns(true);
            shell.As<IObjectBrowserService>().Setup(s => s.GetLocalSource()).Returns(local);
            shell.Setup(s => s.GetPackageSources()).Returns(packages.Select(p => p.Source).ToArray());
            shell.Setup(s => s.GetObjectsRecursiveAsync(local, null)).ReturnsAsync(localObjects);
            foreach (var package in packages)
            {
                shell.Setup(s => s.GetObjectsRecursiveAsync(package.Source, null)).Returns(() => Task.FromResult(package.Objects()));
            }

            var errors = new List<ErrorSource>();
            var errorsService = new Mock<IErrorsService>();
            errorsService.Setup(e => e.AddError(It.IsAny<ErrorSource>())).Callback<ErrorSource>(errors.Add);
            return (new ObjectBrowserValidator(shell.Object, errorsService.Object), errors);
        }

        [Fact]
        public async Task Heavy_validation_reports_each_package_object_whose_reference_or_id_an_earlier_source_already_holds()
        {
            var local = Source("Project");
            var (validator, errors) = Validator(local, new[] { Obj("ref1", "Login", "Screen", "id1") },
                (Source("PkgA", true), () => new[] { Obj("ref1", "Login", "Screen", "id2"), Obj("ref2", "Ok", id: "id3") }),
                (Source("PkgB", true), () => new[] { Obj("ref3", "Ok", id: "id3") }));

            Assert.False(validator.CanValidate(new ValidationSettings()));
            Assert.True(validator.CanValidate(new ValidationSettings { IsHeavyValidation = true }));
            var result = await validator.Validate(new ValidationSettings { IsHeavyValidation = true }, CancellationToken.None);

            Assert.False(result.IsValid);
            Assert.Equal(2, errors.Count);
            Assert.Contains("PkgA", errors[0].Description);
            Assert.Contains("Project", errors[0].Description);
            Assert.Contains("PkgB", errors[1].Description);
            Assert.Contains("PkgA", errors[1].Description);

            var (clean, none) = Validator(local, new[] { Obj("ref1", "Login", "Screen", "id1") }, (Source("PkgC", true), () => new[] { Obj("ref9", "Other", id: "id9") }));
            Assert.True((await clean.Validate(new ValidationSettings { IsHeavyValidation = true }, CancellationToken.None)).IsValid);
            Assert.Empty(none);
        }

        [Fact]
        public async Task A_package_that_fails_to_load_is_named_in_the_one_error_reported_and_the_validation_throws()
        {
            var broken = Source("PkgB", true);
            var (validator, errors) = Validator(Source("Project"), new[] { Obj("ref1", "Login", id: "id1") },
                (Source("PkgA", true), () => new[] { Obj("ref1", "Login", id: "id1") }),
                (broken, () => throw new IOException("unreadable")));

            await Assert.ThrowsAsync<IOException>(() => validator.Validate(new ValidationSettings { IsHeavyValidation = true }, CancellationToken.None));

            var error = Assert.Single(errors);
            Assert.Equal(broken.FolderPath, error.File);
            Assert.Contains("unreadable", error.Description);
        }

        [Fact]
        public void Object_name_rules_refuse_an_empty_or_too_long_name_and_a_name_taken_by_another_object_under_the_same_parent()
        {
            var local = Source("Project");
            var taken = new Dictionary<(string Name, string Parent), string> { [("Login", "app")] = "screen1" };
            var rules = new ValidationRuleFactory((source, name, parent) => source == local && taken.TryGetValue((name, parent), out var r) ? r : null, local);
            bool Valid(UiPath.Studio.App.Validation.ValidationRule rule, string name) =>
                rule.ApplyRule(new Dictionary<string, object> { ["Name"] = name }).IsValid;

            var length = rules.GetObjectNameLengthRule("Name", "too long");
            Assert.True(Valid(length, new string('a', 49)));
            Assert.False(Valid(length, new string('a', 50)));
            Assert.False(Valid(length, "  "));

            // Renaming keeps its own name; another object's name under the same parent is refused.
            Assert.True(Valid(rules.GetObjectUniqueNameRule("Name", "screen1", "app", "taken"), "Login"));
            Assert.False(Valid(rules.GetObjectUniqueNameRule("Name", "screen2", "app", "taken"), "Login"));
            Assert.True(Valid(rules.GetObjectUniqueNameRule("Name", "screen2", "other", "taken"), "Login"));
        }

        [Fact]
        public async Task Restoring_an_edit_backup_brings_back_the_objects_files_and_removes_the_ones_the_edit_added()
        {
            var files = new MockFileSystem();
            var folder = Path.Combine(Project, ".objects", "app");
            files.AddFile(Path.Combine(folder, ".metadata"), new MockFileData("original"));
            files.AddFile(Path.Combine(folder, "screen", ".metadata"), new MockFileData("screen"));
            var source = Source("Project");
            var model = Obj("app", "App", "App");
            var shell = new Mock<IObjectBrowserShellService>();
            shell.Setup(s => s.GetObjectPath(source, model)).ReturnsAsync(folder);
            var platform = new Mock<IPlatformFileSystemProxy>();
            var backup = new ObjectBrowserEditBackupService(source, model, platform.Object, shell.Object, files);

            await backup.CreateBackupIfNecessary();
            files.File.WriteAllText(Path.Combine(folder, ".metadata"), "edited");
            files.File.WriteAllText(Path.Combine(folder, "added.png"), "new");
            await backup.RestoreBackup();

            Assert.Equal("original", files.File.ReadAllText(Path.Combine(folder, ".metadata")));
            Assert.Equal("screen", files.File.ReadAllText(Path.Combine(folder, "screen", ".metadata")));
            Assert.False(files.File.Exists(Path.Combine(folder, "added.png")));
            Assert.False(files.Directory.Exists(backup.BackupFolder));

            // With the shell's own file system in charge, no backup is taken.
            platform.Setup(p => p.IsEnabled).Returns(true);
            var skipped = new ObjectBrowserEditBackupService(source, model, platform.Object, shell.Object, files);
            await skipped.CreateBackupIfNecessary();
            Assert.False(files.Directory.Exists(skipped.BackupFolder));
        }

        [Fact]
        public async Task A_restore_that_fails_partway_keeps_the_edit_backup()
        {
            var files = new MockFileSystem();
            var folder = Path.Combine(Project, ".objects", "app");
            files.AddFile(Path.Combine(folder, ".metadata"), new MockFileData("original"));
            var source = Source("Project");
            var model = Obj("app", "App", "App");
            var shell = new Mock<IObjectBrowserShellService>();
            shell.Setup(s => s.GetObjectPath(source, model)).ReturnsAsync(folder);
            var backup = new ObjectBrowserEditBackupService(source, model, new Mock<IPlatformFileSystemProxy>().Object, shell.Object, files);

            await backup.CreateBackupIfNecessary();
            files.File.WriteAllText(Path.Combine(folder, ".metadata"), "edited");
            // A file the edit added that cannot be deleted stops the restore before the originals are copied back.
            files.File.WriteAllText(Path.Combine(folder, "added.png"), "new");
            files.File.SetAttributes(Path.Combine(folder, "added.png"), FileAttributes.ReadOnly);
            await backup.RestoreBackup();

            Assert.Equal("original", files.File.ReadAllText(Path.Combine(backup.BackupFolder, ".metadata")));
        }

        [Fact]
        public async Task A_publish_takes_an_applications_versions_or_the_one_version_chosen_and_packs_the_copied_objects()
        {
            var library = Source("Library");
            var app = Obj("app", "Portal", "App");
            var version = Obj("v2", "2.0", "AppVersion", parentRef: "app");
            var shell = new Mock<IObjectBrowserShellService>();
            var copies = new LibrarySourceModel { FolderPath = Path.Combine(Project, ".objects") };
            shell.Setup(s => s.GetLocalSourceForPath(Project)).Returns(copies);
            shell.Setup(s => s.Get(library, "app")).ReturnsAsync(app);
            shell.Setup(s => s.Get(library, "v2")).ReturnsAsync(version);
            shell.Setup(s => s.GetObjectsAsync(library, app)).ReturnsAsync(new[] { Obj("v1", "1.0", "AppVersion"), version });
            shell.Setup(s => s.GetObjects(library, null)).Returns(new[] { app, Obj("app2", "Mail", "App") });
            var project = ProjectService().Object.CurrentProject;
            ObjectPublisher Publisher(ObjectModel model) =>
                new ObjectPublisher(new MockFileSystem(), shell.Object, project, new ObjectNodeModel(null, model, null) { Source = library });

            var ofVersion = Publisher(version);
            Assert.Equal(new[] { app }, await ofVersion.GetApplicationsForPublish());
            Assert.Equal(new[] { ("2.0", "v2") }, await ofVersion.GetVersionsToPublish(app));
            var ofApp = Publisher(app);
            Assert.Equal(new[] { ("1.0", "v1"), ("2.0", "v2") }, await ofApp.GetVersionsToPublish(app));
            Assert.Equal(new[] { "Portal", "Mail" }, (await Publisher(new ObjectModel(null, "Library", "Library", null, null, "lib")).GetApplicationsForPublish()).Select(a => a.Name));
            await Assert.ThrowsAsync<NotSupportedException>(() => Publisher(Obj("s", "Login", "Screen")).GetApplicationsForPublish());

            ofApp.SaveObjects(new List<string> { "app" });
            shell.Verify(s => s.CopyObject(library, copies, "app", app, true));
            var group = ofApp.GetNugetFiles();
            Assert.Equal(copies.FolderPath, group.SourceFolder);
            Assert.Equal("**", group.IncludeFilter);
        }

        [Fact]
        public async Task Source_control_access_goes_to_the_objects_folder_and_can_leave_its_children_folders_out()
        {
            var files = new MockFileSystem();
            var source = Source("Project");
            var app = Obj("app", "Portal", "App");
            var child = Obj("v1", "1.0", "AppVersion");
            var shell = new Mock<IObjectBrowserShellService>();
            shell.Setup(s => s.GetObjectPath(source, app)).ReturnsAsync(Path.Combine(Project, "app"));
            shell.Setup(s => s.GetObjectPath(source, child)).ReturnsAsync(Path.Combine(Project, "app", "v1"));
            shell.Setup(s => s.GetObjectsAsync(source, app)).ReturnsAsync(new[] { child });
            var repository = new Mock<ISourceControlServiceRepository>().Object;
            var factory = new AccessArgsFactory(() => repository, shell.Object, files);

            var args = await factory.CreateBeginAccessArgs(source, app, true);

            Assert.Equal(Path.Combine(Project, "app"), args.Path.FullName);
            Assert.Equal("Portal", args.DisplayName);
            Assert.Equal(new[] { Path.Combine(Project, "app", "v1") }, args.ExcludedChildren);
            Assert.Null(await new AccessArgsFactory(() => null, shell.Object, files).CreateBeginAccessArgs(source, app, false));
        }

        [Fact]
        public void Opening_a_project_reports_how_many_objects_of_each_kind_it_holds_unless_sending_is_turned_off()
        {
            var local = Source("Project");
            var shell = new Mock<IObjectBrowserShellService>();
            shell.As<IObjectBrowserService>().Setup(s => s.GetLocalSource()).Returns(local);
            shell.Setup(s => s.GetObjectsRecursiveAsync(local, null)).ReturnsAsync(new[] { Obj("a", "A", "App"), Obj("s1", "S1", "Screen"), Obj("s2", "S2", "Screen") });
            var send = new Mock<UiPath.Studio.Contracts.Governance.IGovernedValue<bool>>();
            var governance = new Mock<IObjectBrowserGovernanceService>();
            governance.Setup(g => g.SendUiDescriptors).Returns(send.Object);
            var sent = new List<(string Name, object Value)[]>();
            var telemetry = new Mock<UiPath.Studio.Analytics.Contracts.ITelemetryProvider>();
            telemetry.Setup(t => t.FireEvent("ObjectBrowser_ProjectObjects", It.IsAny<(string, object)[]>()))
                .Callback<string, (string Name, object Value)[]>((_, counts) => sent.Add(counts));
            var projectService = ProjectService();
            new ObjectBrowserAnalyticsService(projectService.Object, shell.Object, governance.Object, telemetry.Object);
            void Open() => projectService.Raise(p => p.ProjectOpened += null, new ProjectEventArgs(projectService.Object.CurrentProject));

            Open();
            send.Setup(v => v.Value).Returns(true);
            Open();

            var counts = Assert.Single(sent);
            Assert.Equal(new[] { ("App", (object)1), ("Screen", (object)2) }, counts);
        }

        private static AppDomainAwaitable<T> Done<T>(T value) => new AppDomainAwaitable<T>(_ => Task.FromResult(value));

        private sealed class Shell
        {
            public readonly Mock<IProject> Project = new Mock<IProject> { DefaultValue = DefaultValue.Mock };
            public readonly Mock<IProjectService> Projects = new Mock<IProjectService>();
            public readonly Mock<IObjectBrowserCrossDomain> Inner = new Mock<IObjectBrowserCrossDomain>();
            public readonly Mock<IObjectBrowserWindowManagementService> Window = new Mock<IObjectBrowserWindowManagementService>();
            public readonly Mock<IObjectBrowserDesignerRefreshService> Designers = new Mock<IObjectBrowserDesignerRefreshService>();
            public readonly MockFileSystem Files = new MockFileSystem();
            public readonly ObjectBrowserShellService Service;

            public Shell()
            {
                Project.As<UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces.IWorkflowProjectModel>()
                    .Setup(p => p.ExpressionLanguage).Returns(UiPath.Project.ExpressionLanguage.CSharp);
                Project.Setup(p => p.Directory).Returns(ObjectBrowserTests.Project);
                Projects.Setup(p => p.CurrentProject).Returns(Project.Object);
                Inner.Setup(i => i.IsSupported()).Returns(true);
                var domains = new Mock<IAppDomainController>();
                domains.Setup(d => d.IsChildAppDomainCreated).Returns(true);
                domains.Setup(d => d.GetService<IObjectBrowserCrossDomain>()).Returns(Inner.Object);
                var extended = new Mock<IExtendedFileSystem>();
                extended.Setup(f => f.Path).Returns(Files.Path);
                Service = new ObjectBrowserShellService(domains.Object, null, new Mock<UiPath.Studio.Contracts.Desktop.MVVM.IDispatcherService>().Object, extended.Object, Projects.Object,
                    null, Files, new Mock<IPathConstants>().Object, null, null, null, null, Window.Object, Designers.Object, null, null, null,
                    new Mock<IProjectValidationService>().Object);
            }
        }

        [Fact]
        public void The_libraries_are_the_machines_the_projects_and_each_package_that_holds_objects_while_the_project_is_supported()
        {
            var shell = new Shell();
            var withObjects = Path.Combine(Project, "packages", "Forms");
            shell.Files.AddDirectory(Path.Combine(withObjects, @"contentFiles\any\any", ".objects"));
            shell.Project.Setup(p => p.ReferencedPackages).Returns(new[]
            {
                new ProjectPackage("Forms", "1.2.0") { FullPath = withObjects },
                new ProjectPackage("Plain", "2.0.0") { FullPath = Path.Combine(Project, "packages", "Plain") },
                new ProjectPackage("Unrestored", "1.0.0"),
            });
            shell.Project.Setup(p => p.AllPackages).Returns(shell.Project.Object.ReferencedPackages);
            shell.Projects.Raise(p => p.ProjectOpened += null, new ProjectEventArgs(shell.Project.Object));

            var sources = shell.Service.GetLibrarySources();

            Assert.Equal(3, sources.Length);
            var machine = sources[0];
            Assert.Equal(new[] { false, true, true }, sources.Select(s => s.IsVisible));
            Assert.Equal(new[] { false, false, true }, sources.Select(s => s.ReadOnly));
            Assert.True(machine.RelativeReferenceBehaviour);
            Assert.EndsWith("UIDescriptors", machine.FolderPath);
            Assert.Equal(Path.Combine(Project, ".objects"), sources[1].FolderPath);
            Assert.Equal("Forms 1.2.0", sources[2].DisplayName);
            Assert.Equal(ObjectBrowserShellService.GetPackageLibraryPath(withObjects), sources[2].FolderPath);
            shell.Window.Verify(w => w.EnableObjectBrowser(true));

            // The machine's library is known by its folder, whatever id a rebuilt cache gives it.
            shell.Service.InvalidateCache();
            Assert.True(shell.Service.IsMachineSource(machine));
            Assert.False(shell.Service.IsMachineSource(sources[1]));

            shell.Inner.Setup(i => i.IsSupported()).Returns(false);
            shell.Service.InvalidateCache();
            Assert.Empty(shell.Service.GetLibrarySources());
        }

        [Fact]
        public async Task Deleting_an_object_refreshes_the_designers_of_it_and_all_it_held_and_a_refused_delete_refreshes_none()
        {
            var shell = new Shell();
            var source = Source("Project");
            var screen = Obj("screen", "Login", "Screen");
            shell.Inner.Setup(i => i.GetObjectsRecursiveAsync(source, screen)).Returns(() => Done(new[] { Obj("user", "User"), Obj("pass", "Password") }));
            shell.Inner.Setup(i => i.Delete(source, "screen")).Returns(() => Done(true));
            IReadOnlyCollection<string> refreshed = null;
            shell.Designers.Setup(d => d.RefreshLibraryContent(It.IsAny<IReadOnlyCollection<string>>(), It.IsAny<CancellationToken>()))
                .Callback<IReadOnlyCollection<string>, CancellationToken>((refs, _) => refreshed = refs).Returns(Task.CompletedTask);

            await shell.Service.Delete(source, screen);
            Assert.Equal(new[] { "screen", "user", "pass" }, refreshed);

            refreshed = null;
            shell.Inner.Setup(i => i.Delete(source, "screen")).Returns(() => Done(false));
            await shell.Service.Delete(source, screen);
            Assert.Null(refreshed);
        }

        [Fact]
        public void An_objects_tree_node_holds_its_sources_children_and_the_app_level_tree_shows_screens_right_under_their_application()
        {
            var packages = Source("Pkg", true);
            var library = new ObjectModel(null, "Lib", "Library", null, null, "lib");
            var app = Obj("app", "Portal", "App");
            var version = Obj("v1", "1.0", "AppVersion");
            var login = Obj("login", "Login", "Screen");
            var shell = new Mock<IObjectBrowserShellService>();
            shell.Setup(s => s.GetObjects(packages, library)).Returns(new[] { app });
            shell.Setup(s => s.GetObjects(packages, app)).Returns(new[] { version, Obj("v2", "2.0", "AppVersion") });
            shell.Setup(s => s.GetObjects(packages, version)).Returns(new[] { login, Obj("home", "Home", "Screen") });
            shell.Setup(s => s.GetObjects(packages, login)).Returns(new[] { Obj("ok", "Ok") });
            shell.Setup(s => s.GetObjects(packages, It.Is<ObjectModel>(o => o.Type == "Element" || o.Reference == "home" || o.Reference == "v2"))).Returns(Array.Empty<ObjectModel>());

            var root = new ObjectNodeModel(new ObjectBrowserChildrenFactory(shell.Object), library, null) { Source = packages };
            Assert.Equal(new[] { "Portal", "1.0", "Login", "Ok", "Home", "2.0" }, root.GetAllChildren().Select(n => n.Name));
            Assert.All(root.GetAllChildren(), n => Assert.True(n.IsReadOnly));
            Assert.Equal(new[] { "Screen" }, Utils_ChildTypes(new ObjectBrowserChildrenFactory(shell.Object), "AppVersion"));

            var skipping = new SkipingObjectBrowserChildrenFactory(shell.Object);
            var appNode = new ObjectNodeModel(skipping, app, null) { Source = packages };
            Assert.Equal(new[] { "Login", "Home" }, appNode.GetChildren().Select(n => n.Name));
            Assert.Equal(new[] { "Screen" }, Utils_ChildTypes(skipping, "App"));

            // A filter set on the node is applied when its children are next built.
            appNode.IsVisibleChild = m => m.Name != "Home";
            Assert.Equal(2, appNode.GetChildren().Count);
            Assert.Equal(new[] { "Login" }, appNode.GetChildren(refresh: true).Select(n => n.Name));
        }

        private static string[] Utils_ChildTypes(ObjectBrowserChildrenFactory factory, string type) => factory.GetChildTypes(type).ToArray();

        [Fact]
        public async Task Changed_files_are_grouped_under_the_deepest_object_that_owns_them_with_index_and_leftover_files_apart()
        {
            var library = Path.Combine(Project, ".objects");
            var local = new LibrarySourceModel { Id = "local", FolderPath = library };
            var app = Obj("app", "Portal", "App");
            var screen = Obj("login", "Login", "Screen");
            var element = Obj("ok", "Ok");
            var shell = new Mock<IObjectBrowserShellService>();
            shell.Setup(s => s.IsSupported()).Returns(true);
            shell.Setup(s => s.GetLocalSource()).Returns(local);
            shell.Setup(s => s.GetObjectsAsync(local, null)).ReturnsAsync(new[] { app });
            shell.Setup(s => s.GetObjectsAsync(local, app)).ReturnsAsync(new[] { screen });
            shell.Setup(s => s.GetObjectsAsync(local, screen)).ReturnsAsync(new[] { element });
            shell.Setup(s => s.GetObjectsAsync(local, element)).ReturnsAsync(Array.Empty<ObjectModel>());
            shell.Setup(s => s.GetObjectPath(local, app)).ReturnsAsync(Path.Combine(library, "Portal"));
            shell.Setup(s => s.GetObjectPath(local, screen)).ReturnsAsync(Path.Combine(library, "Portal", "Login"));
            shell.Setup(s => s.GetObjectPath(local, element)).ReturnsAsync(Path.Combine(library, "Portal", "Login", "Ok"));
            var groups = new ObjectBrowserChangeGroupService(shell.Object, new UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree.FolderOrganizer());
            string InLibrary(params string[] parts) => Path.Combine(new[] { library }.Concat(parts).ToArray());

            var result = await groups.GetGroupsAsync(new[]
            {
                InLibrary("Portal", "Login", "Ok", ".metadata"), InLibrary("Portal", "Login", ".metadata"), InLibrary("Portal", "Login", "images", "shot.png"),
                InLibrary(".index", "refs.json"), InLibrary("notes.txt"), Path.Combine(Project, "Main.xaml"),
            });

            var root = Assert.Single(result);
            Assert.Equal(new[] { InLibrary("notes.txt") }, root.Paths);
            Assert.Equal(2, root.Children.Count);
            var portal = root.Children.First();
            Assert.Empty(portal.Paths);
            var login = Assert.Single(portal.Children);
            Assert.Equal(new[] { InLibrary("Portal", "Login", ".metadata") }, login.Paths);
            Assert.Equal(new[] { "Ok", "images" }, login.Children.Select(c => c.DisplayName));
            Assert.Equal(new[] { InLibrary("Portal", "Login", "Ok", ".metadata") }, login.Children.First().Paths);
            Assert.Equal(new[] { InLibrary("Portal", "Login", "images", "shot.png") }, login.Children.Last().Paths);
            Assert.Equal(new[] { InLibrary(".index", "refs.json") }, root.Children.Last().Paths);

            Assert.Empty(await groups.GetGroupsAsync(new[] { Path.Combine(Project, "Main.xaml") }));
            await Assert.ThrowsAsync<ArgumentNullException>(() => groups.GetGroupsAsync(null));
        }

        [Fact]
        public async Task Publishing_a_version_packs_its_application_as_a_new_objects_project_with_the_projects_packages()
        {
            var files = new MockFileSystem();
            var projectService = ProjectService();
            var packages = new[] { new ProjectPackage("UiPath.UIAutomation.Activities", "23.10.0") };
            Mock.Get(projectService.Object.CurrentProject).Setup(p => p.ReferencedPackages).Returns(packages);
            Mock.Get(projectService.Object.CurrentProject).Setup(p => p.AllPackages).Returns(packages);
            var template = new UiPath.Studio.Plugin.Workflow.Shared.Project.Templates.ProjectTemplate();
            var templates = new Mock<ITemplateService>();
            templates.Setup(t => t.GetTemplate<IProjectTemplate>("ObjectBrowserPackage")).Returns(template);
            var created = new Mock<IProject>().Object;
            projectService.Setup(p => p.CreateNewAsync(template)).ReturnsAsync(created);
            UiPath.Studio.Contracts.Publish.PublishProjectCommand published = null;
            var publisher = new Mock<IShellServiceProxy<UiPath.Studio.Contracts.Publish.PublishProjectCommand>>();
            publisher.Setup(p => p.Execute(It.IsAny<UiPath.Studio.Contracts.Publish.PublishProjectCommand>()))
                .Callback<UiPath.Studio.Contracts.Publish.PublishProjectCommand>(c => published = c).Returns(Task.CompletedTask);
            (IProject Project, IObjectNodeModel Node) handed = default;
            var service = new ObjectBrowserPublishService(new Mock<IObjectBrowserShellService>().Object, null, null, projectService.Object, templates.Object,
                files, null, null, null, (p, n) => { handed = (p, n); return null; }, publisher.Object, null);
            var app = new ObjectNodeModel(null, Obj("app", "Portal ", "App"), null) { Source = Source("Project") };
            var version = new ObjectNodeModel(null, Obj("v1", "1.0", "AppVersion", parentRef: "app"), app);

            await service.Publish(version);

            Assert.Equal("Portal.Objects", Path.GetFileName(template.Destination));
            Assert.True(files.Directory.Exists(template.Destination));
            Assert.Same(packages, template.PredefinedDependencies);
            Assert.Same(created, published.Project);
            Assert.Equal(UiPath.Studio.Contracts.Publish.PublishOutputType.ObjectBrowserPackage, published.PublishOutputType);
            var settings = Assert.IsType<UiPath.Studio.ProjectPackager.Publish.Models.ProjectPublishSettings>(published.PublishSettings);
            Assert.Equal("Portal.Objects", settings.PackageName);
            Assert.Equal(packages, settings.AllPackages);
            Assert.Equal((created, (IObjectNodeModel)version), handed);
            Assert.True(service.AcceptsPublish("Library") && service.AcceptsPublish("AppVersion"));
            Assert.False(service.AcceptsPublish("Screen"));
        }

        [Fact]
        public async Task A_registered_selection_offers_indicating_the_objects_of_its_kinds_and_recording_any_object_but_an_element()
        {
            var selections = new UiPath.Studio.ObjectBrowser.SelectionWizard.Services.ObjectSelectionService(null, null, null);
            UiPath.Studio.Activities.Api.ObjectLibrary.ISelectionArgs asked = null;
            selections.RegisterObjectSelection(new UiPath.Studio.ObjectBrowser.ActivitiesApi.ObjectSelectionDescription
            {
                SelectionName = "ui",
                DisplayName = "Indicate",
                SupportedObjectTypes = new[] { "Element" },
                OnIndicate = args => { asked = args; return Task.FromResult<bool?>(true); },
            });
            var element = new ObjectModel("ok", "Ok", "Element", null, null, "ok") { SelectionName = "ui" };
            var screen = new ObjectModel("login", "Login", "Screen", null, null, "login") { SelectionName = "ui" };

            Assert.True(selections.HasObjectSelection(element));
            Assert.False(selections.HasObjectSelection(screen));
            Assert.True(await selections.ShowObjectSelection(Source("Project"), element));
            Assert.Equal(("Project", "ok", "ui"), (asked.SourceId, asked.ObjectReference, asked.SelectionName));
            Assert.Null(await selections.ShowObjectSelection(Source("Project"), new ObjectModel("x", "X", "Element", null, null, "x")));
            Assert.False(selections.HasRecordSelection(screen));

            selections.RegisterObjectSelection(new UiPath.Studio.ObjectBrowser.ActivitiesApi.ObjectSelectionDescription { SelectionName = "rec", GetObjectRecorderFactory = () => new object() });
            Assert.True(selections.HasRecordSelection(screen));
            Assert.False(selections.HasRecordSelection(element));
            Assert.True(selections.HasObjectSelection(new ObjectModel { Type = "Screen", SelectionName = "rec" }));
            var offered = selections.GetAvailableObjectSelections().OrderBy(o => o.SelectionName).ToArray();
            Assert.Equal(new[] { (true, false), (false, true) }, offered.Select(o => (o.HasRecorder, o.HasIndicate)));
        }

        [Fact]
        public void Sending_the_ui_descriptors_follows_the_users_setting_until_a_policy_locks_it()
        {
            var settings = new UiPath.Studio.ObjectBrowser.Settings.ObjectBrowserSettings();
            var settingsService = new Mock<ISettingsService>();
            settingsService.Setup(s => s.GetSettingObject<UiPath.Studio.ObjectBrowser.Settings.ObjectBrowserSettings>()).Returns(settings);
            var policies = new Mock<UiPath.Studio.Governance.Services.IGovernanceService>();
            var profile = new Mock<UiPath.Studio.Contracts.Profile.IProfile>();
            profile.Setup(p => p.ProfileKey).Returns("Development");
            var generator = new Mock<UiPath.Studio.Governance.Services.IGovernanceGenerator>();
            var provider = new GovernanceObjectBrowserProvider(settingsService.Object, null, policies.Object);
            var governance = new ObjectBrowserGovernanceService(policies.Object, generator.Object, provider, null, settingsService.Object, profile.Object);
            generator.Verify(g => g.RegisterCategoryConfigProvider(provider));

            Assert.True(governance.SendUiDescriptors.Value);
            governance.SendUiDescriptors.Value = false;
            Assert.False(settings.SendUiDescriptors);

            var locked = new GovernanceObjectBrowserConfig { SendUiDescriptors = true };
            locked.SendUiDescriptorsParam.AllowEdit = false;
            policies.Setup(p => p.GetCategoryConfig<GovernanceObjectBrowserConfig>("Development")).Returns(locked);
            var changed = 0;
            governance.GovernanceStateChanged += (_, __) => changed++;
            policies.Raise(p => p.StateChanged += null, EventArgs.Empty);

            Assert.Equal(1, changed);
            Assert.True(governance.SendUiDescriptors.Value);
            Assert.False(governance.SendUiDescriptors.AllowEdit);
            governance.SendUiDescriptors.Value = false;
            Assert.False(settings.SendUiDescriptors);
            Assert.True(governance.SendUiDescriptors.Value);
        }

        [Fact]
        public void The_project_explorers_objects_node_lists_the_project_librarys_folders_then_its_files()
        {
            var files = new MockFileSystem();
            var library = Path.Combine(Project, ".objects");
            files.AddFile(Path.Combine(library, ".metadata"), new MockFileData("{}"));
            files.AddFile(Path.Combine(library, "Portal", ".metadata"), new MockFileData("{}"));
            var extended = new Mock<IExtendedFileSystem>();
            extended.Setup(f => f.DirectoryInfo).Returns(files.DirectoryInfo);
            extended.Setup(f => f.Path).Returns(files.Path);
            var shell = new Mock<IObjectBrowserShellService>();
            shell.Setup(s => s.GetLocalSource()).Returns(new LibrarySourceModel { FolderPath = library });
            var projectService = ProjectService();
            var project = projectService.Object.CurrentProject;
            UiPath.Studio.ObjectBrowser.ProjectExplorer.IObjectsItemFactory Items(IProject p) =>
                new UiPath.Studio.ObjectBrowser.ProjectExplorer.ObjectsItemFactory(p, extended.Object, null, projectService.Object);
            var explorer = new UiPath.Studio.ObjectBrowser.ProjectExplorer.ObjectsExplorerService(null,
                (parent, p, model) => new UiPath.Studio.ObjectBrowser.ProjectExplorer.ObjectProjectItem(parent, p, model, Items, shell.Object, extended.Object));

            var node = explorer.CreateProjectItemTree(null, project, null);

            Assert.True(explorer.Handles(node.Location, project));
            Assert.True(explorer.Handles(node));
            Assert.Equal(new[] { "Portal", ".metadata" }, node.GetChildren().Select(c => Path.GetFileName(c.Location)));
            Assert.IsAssignableFrom<UiPath.Studio.App.Desktop.ProjectItems.FolderProjectItem>(node.GetChildren().First());
        }

        [Fact]
        public void An_objects_contents_are_marked_by_whether_their_language_is_the_projects_and_fetch_their_icons_when_shown()
        {
            var shell = new Shell();
            var source = Source("Project");
            shell.Inner.Setup(i => i.GetContent(source, "ok")).Returns(new[]
            {
                new ContentModel("Click") { Language = UiPath.Project.ExpressionLanguage.VisualBasic },
                new ContentModel("Type") { Language = UiPath.Project.ExpressionLanguage.CSharp },
                new ContentModel("Hover"),
            });
            shell.Inner.Setup(i => i.GetContentIcon("Type")).Returns(new byte[] { 1 });

            var contents = shell.Service.GetContent(source, "ok");

            Assert.Equal(new[] { false, true, true }, contents.Select(c => c.SameAsProjectLanguage));
            shell.Inner.Verify(i => i.GetContentIcon(It.IsAny<string>()), Times.Never());
            Assert.Equal(new byte[] { 1 }, contents[1].Icon);
        }
    }
}
