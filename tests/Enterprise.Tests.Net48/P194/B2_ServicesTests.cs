using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using UiPath.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.ProjectPackager.Publish.Services;
using UiPath.Studio.Shared.Assemblies;
using Xunit;


namespace Enterprise.Tests.P194
{
    /// <summary>
    /// The services of 194's Services folder: the workflow domain's creation, publish settings,
    /// its output, search synonyms and the activities panel's search locations.
    /// (System.Activities and WPF don't load under Mono: the designer-side jobs are followed
    /// through the code.)
    /// </summary>
    public class B2_ServicesTests
    {
        /// <summary>An activity type of a package, as the loader hands it on.</summary>
        private sealed class ClickActivity
        {
        }

        [Fact]
        public void Synonyms_registered_for_an_activity_reach_the_activity_loader_once_each()
        {
            var synonyms = new ActivitySynonymService();
            IActivitySynonymLoader loader = synonyms;

            synonyms.RegisterSynonyms(typeof(ClickActivity), new[] { "Press", "Tap" });
            synonyms.RegisterSynonyms(typeof(ClickActivity), new[] { "PRESS", " ", "Push" });

            Assert.Equal(new[] { "Press", "Tap", "Push" }, loader.GetActivitySynonyms(typeof(ClickActivity)));
            Assert.Empty(loader.GetActivitySynonyms(typeof(string)));
            Assert.Empty(loader.GetActivitySynonyms(null));
        }

        [Fact]
        public void The_workflow_domains_output_lines_and_clearing_reach_the_shells_listeners()
        {
            IOutputLoggerService output = new OuputLoggerService();
            var seen = new List<string>();
            output.LogRaised += (s, e) => seen.Add(e.Message);
            output.ClearRaised += (s, e) => seen.Add("cleared");

            output.Log(new UiPath.Studio.Contracts.Logs.LogEventArgs("Loaded 3 packages"));
            output.Clear();

            Assert.Equal(new[] { "Loaded 3 packages", "cleared" }, seen);
        }

        private static (AppDomainController Controller, Mock<IAppDomainContainerManager> Manager, Mock<IPatchService> Patches) Controller()
        {
            var manager = new Mock<IAppDomainContainerManager>();
            var theme = new Mock<IThemeService>();
            theme.SetupGet(t => t.CurrentTheme).Returns(new Theme { ThemeType = ThemeTypes.Dark });
            var patches = new Mock<IPatchService>();
            var controller = new AppDomainController(manager.Object, new ProfileProxy(new Mock<IProfile>().Object), theme.Object, patches.Object);
            return (controller, manager, patches);
        }

        private static (Mock<IAppDomainContainer> Container, Mock<IAppDomainServiceHost> Host) Container(params AssemblyLoadResult[] results)
        {
            var assemblies = new Mock<IAssemblyContainer>();
            assemblies.Setup(a => a.LoadAssemblies(It.IsAny<string[]>())).Returns(results);
            var host = new Mock<IAppDomainServiceHost>();
            var container = new Mock<IAppDomainContainer>();
            container.SetupGet(c => c.AssemblyContainer).Returns(assemblies.Object);
            container.Setup(c => c.CreateHost()).Returns(host.Object);
            return (container, host);
        }

        [Fact]
        public async Task The_workflow_domain_is_set_up_once_with_the_projects_assemblies_and_the_hosts_theme_until_it_is_unloaded()
        {
            var (controller, manager, patches) = Controller();
            var (container, host) = Container(new AssemblyLoadResult("a.dll", AssemblyLoadResultType.Success, null));
            manager.Setup(m => m.Create(It.IsAny<CancellationToken>())).ReturnsAsync(container.Object);
            AppDomainServiceHostArgs setup = null;
            host.Setup(h => h.Setup(It.IsAny<AppDomainServiceHostArgs>())).Callback<AppDomainServiceHostArgs>(a => setup = a);
            var events = new List<string>();
            controller.ChildAppDomainCreated += (s, e) => events.Add("created");
            controller.ChildAppDomainUnloading += (s, e) => events.Add("unloading");

            await controller.CreateAppDomain(new AppDomainArgs(new[] { "a.dll" }, UiPath.Project.ProjectData.ProjectProfile.Development, ExpressionLanguage.CSharp, UiPath.Shared.TargetFramework.Windows));

            manager.Verify(m => m.ClearStaged(), Times.Once);
            Assert.Same(host.Object, controller.ServiceHost);
            Assert.Equal(ExpressionLanguage.CSharp, setup.ProjectLanguage);
            Assert.Equal(UiPath.Shared.TargetFramework.Windows, setup.TargetFramework);
            Assert.True(setup.Theme.IsDarkTheme());
            patches.Verify(p => p.ApplyPatches(), Times.Once);
            await Assert.ThrowsAsync<InvalidOperationException>(() => controller.CreateAppDomain(new AppDomainArgs(new[] { "a.dll" }, UiPath.Project.ProjectData.ProjectProfile.Development, ExpressionLanguage.CSharp)));

            controller.UnloadAppDomain();

            Assert.False(controller.IsChildAppDomainCreated);
            Assert.Null(controller.GetService<IDesignerInfoService>());
            host.Verify(h => h.Dispose(), Times.Once);
            container.Verify(c => c.Dispose(), Times.Once);
            patches.Verify(p => p.RemovePatches(), Times.Once);
            Assert.Equal(new[] { "created", "unloading" }, events);
        }

        [Fact]
        public async Task A_domain_holding_outdated_assemblies_is_dropped_for_a_new_one_that_loads_only_the_good_ones()
        {
            var (controller, manager, _) = Controller();
            var (outdated, _) = Container(new AssemblyLoadResult("good.dll", AssemblyLoadResultType.Success, null), new AssemblyLoadResult("old.dll", AssemblyLoadResultType.Outdated, null));
            var (fresh, _) = Container();
            manager.SetupSequence(m => m.Create(It.IsAny<CancellationToken>())).ReturnsAsync(outdated.Object).ReturnsAsync(fresh.Object);

            await controller.CreateAppDomain(new AppDomainArgs(new[] { "good.dll", "old.dll" }, UiPath.Project.ProjectData.ProjectProfile.Development, ExpressionLanguage.VisualBasic));

            outdated.Verify(c => c.Dispose(), Times.Once);
            Mock.Get(fresh.Object.AssemblyContainer).Verify(a => a.LoadAssemblies(new[] { "good.dll" }), Times.Once);
            Assert.Same(fresh.Object, controller.ChildAppDomainContainer);
        }

        [Fact]
        public async Task A_staged_domain_for_the_same_assemblies_is_taken_as_it_is()
        {
            var (controller, manager, _) = Controller();
            var (staged, _) = Container();
            manager.Setup(m => m.GetStaged(new[] { "a.dll" })).Returns(staged.Object);

            await controller.CreateAppDomain(new AppDomainArgs(new[] { "a.dll" }, UiPath.Project.ProjectData.ProjectProfile.Development, ExpressionLanguage.VisualBasic));

            Assert.Same(staged.Object, controller.ChildAppDomainContainer);
            manager.Verify(m => m.Create(It.IsAny<CancellationToken>()), Times.Never);
            Mock.Get(staged.Object.AssemblyContainer).Verify(a => a.LoadAssemblies(It.IsAny<string[]>()), Times.Never);
        }

        [Fact]
        public async Task Publish_settings_start_from_the_defaults_or_the_projects_name_and_are_completed_by_the_shared_service()
        {
            var root = new Mock<IProjectItem>();
            var child = new Mock<IProjectItem>();
            root.SetupGet(r => r.Children).Returns(new[] { child.Object });
            var project = new Mock<IProject>();
            project.SetupGet(p => p.DisplayName).Returns("My Project 2");
            project.SetupGet(p => p.Root).Returns(root.Object);
            var shared = new Mock<IPublishSettingsService>();
            var service = new WorkflowPublishSettingsService(shared.Object, null, null);

            var fromName = await service.GetSettings(null, project.Object);
            var defaults = new UiPath.Studio.ProjectPackager.Publish.Models.ProjectPublishSettings { PackageName = "Given", PublishOutputType = PublishOutputType.Library, Tags = "t1" };
            var fromDefaults = await service.GetSettings(defaults, project.Object);

            Assert.Equal("My.Project.2", fromName.PackageName);
            Assert.Equal(PublishOutputType.UiPathProcess, fromName.PublishOutputType);
            Assert.Equal(new[] { root.Object, child.Object }, fromName.AllProjectItems);
            Assert.Equal("Given", fromDefaults.PackageName);
            Assert.Equal(PublishOutputType.Library, fromDefaults.PublishOutputType);
            Assert.Equal("t1", fromDefaults.Tags);
            shared.Verify(s => s.UpdateSettings(fromDefaults, defaults, project.Object), Times.Once);
        }

        private static SearchResult Result(string name, string locationId) => new SearchResult(new SearchResultId { Id = name }, name, null, null, locationId);

        private static Mock<ISearchLocation> Location(string resultText)
        {
            var location = new Mock<ISearchLocation>();
            location.Setup(l => l.GetSearchResults(It.IsAny<SearchParameters>(), It.IsAny<NotifiableConcurrentBag<SearchResult>>(), It.IsAny<CancellationToken>()))
                .Callback<SearchParameters, NotifiableConcurrentBag<SearchResult>, CancellationToken>((p, bag, ct) => bag.Add(Result(resultText, null)))
                .Returns(Task.CompletedTask);
            location.Setup(l => l.ExecuteResult(It.IsAny<SearchResultId>(), It.IsAny<object>())).ReturnsAsync(true);
            return location;
        }

        [Fact]
        public async Task The_activities_panel_searches_and_runs_results_in_the_location_they_name_else_in_the_default_one()
        {
            var service = new ActivitiesSearchLocationService();
            var recommendations = Location("recommended");
            var tree = Location("tree");
            service.Connect(recommendations.Object, "Recommendations");
            service.Connect(tree.Object, "Tree");
            service.SetDefaultLocation(tree.Object);

            Assert.Equal("recommended", (await service.GetSearchResults(new SearchParameters(), CancellationToken.None, "Recommendations")).Single().Name);
            Assert.Equal("tree", (await service.GetSearchResults(new SearchParameters(), CancellationToken.None)).Single().Name);
            Assert.Empty(await service.GetSearchResults(new SearchParameters(), CancellationToken.None, "Unknown"));

            var result = Result("a", "Recommendations");
            Assert.True(await service.ExecuteResult(result, null));
            recommendations.Verify(l => l.ExecuteResult(result.Id, null), Times.Once);
            Assert.True(await service.ExecuteResult(Result("b", "ElsewhereLocation"), null));
            tree.Verify(l => l.ExecuteResult(It.IsAny<SearchResultId>(), null), Times.Once);
        }
    }
}
