using System;
using System.Collections.Generic;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using UiPath.Activities.Contracts;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using Xunit;

[assembly: XamlMigration(typeof(Enterprise.Tests.P194.B2_PackageXamlMigration))]

namespace Enterprise.Tests.P194
{
    /// <summary>A package's XAML migration, as an activity package declares it for the designer.</summary>
    public class B2_PackageXamlMigration : XamlMigration
    {
        public override IEnumerable<string> NamespacesToRemove => new[] { "Old.Namespace", "Kept.Namespace" };

        public override IEnumerable<string> NamespacesToAdd => new[] { "kept.namespace" };

        public override IEnumerable<string> AssemblyReferencesToRemove => new[] { "Old.Assembly", "New.Assembly" };

        public override IEnumerable<string> AssemblyReferencesToAdd => new[] { "New.Assembly" };
    }

    /// <summary>
    /// The workflow domain's services of 194's Services folder: the activities panel's recent and
    /// favourite activities, search synonyms, the open designers, the project search locations and
    /// the packages' XAML migrations.
    /// </summary>
    public class B2_ServicesTests
    {
        private const string RecentsPath = @"C:\settings\RecentActivities.xml";
        private const string FavoritesPath = @"C:\settings\FavoriteActivities.xml";

        private static IPathConstants PathConstants()
        {
            var paths = new Mock<IPathConstants>();
            paths.SetupGet(p => p.RecentActivitiesXml).Returns(RecentsPath);
            paths.SetupGet(p => p.FavoriteActivitiesXml).Returns(FavoritesPath);
            return paths.Object;
        }

        private static IDispatcherService Dispatcher() => new Mock<IDispatcherService>().Object;

        private static ActivityModel Activity(string name) => new ActivityModel { Name = name, ClassName = "My.Activities." + name };

        private static RecentActivitiesService Recents(MockFileSystem fileSystem)
        {
            var recents = new RecentActivitiesService(fileSystem, PathConstants(), Dispatcher());
            recents.Initialize();
            return recents;
        }

        [Fact]
        public void Recent_activities_are_kept_most_recent_first_across_sessions_and_shown_once_the_toolbox_allows_them()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddDirectory(@"C:\settings");
            var recents = Recents(fileSystem);
            recents.AddRecent(Activity("Click"));
            recents.AddRecent(Activity("TypeInto"));
            recents.AddRecent(Activity("Click"));

            var nextSession = Recents(fileSystem);
            Assert.Empty(nextSession.GetCurrentActivities());

            nextSession.SetAllowedActivities(new[] { Activity("Click"), Activity("TypeInto"), Activity("Delay") });

            Assert.Equal(new[] { "Click", "TypeInto" }, nextSession.GetCurrentActivities().Select(a => a.Name));
        }

        [Fact]
        public void At_most_ten_recent_activities_are_shown()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddDirectory(@"C:\settings");
            var recents = Recents(fileSystem);
            var used = Enumerable.Range(1, 12).Select(i => Activity("A" + i)).ToList();
            used.ForEach(recents.AddRecent);

            recents.SetAllowedActivities(used);

            Assert.Equal(Enumerable.Range(3, 10).Reverse().Select(i => "A" + i), recents.GetCurrentActivities().Select(a => a.Name));
        }

        [Fact]
        public void Favorites_start_with_the_predefined_activities_and_keep_what_the_user_adds_and_removes()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddDirectory(@"C:\settings");
            var favorites = new FavoriteActivitiesService(fileSystem, PathConstants(), Dispatcher());
            favorites.Initialize();
            var assign = new ActivityModel { Name = "Assign", ClassName = "System.Activities.Statements.Assign" };
            favorites.SetAllowedActivities(new[] { assign });
            Assert.Equal(new[] { "Assign" }, favorites.GetCurrentActivities().Select(a => a.Name));

            favorites.AddFavorite(Activity("Zip"), allowedInToolbox: true);
            favorites.AddFavorite(Activity("Beep"), allowedInToolbox: true);
            favorites.RemoveFavorite(Activity("Zip"));

            var nextSession = new FavoriteActivitiesService(fileSystem, PathConstants(), Dispatcher());
            nextSession.Initialize();
            nextSession.SetAllowedActivities(new[] { assign, Activity("Zip"), Activity("Beep") });
            Assert.Equal(new[] { "Assign", "Beep" }, nextSession.GetCurrentActivities().Select(a => a.Name));
        }

        [Fact]
        public void The_built_in_activities_are_found_under_the_other_profiles_wording()
        {
            var synonyms = new ActivitySynonymService();

            CustomActivityMetadata.RegisterSynonyms(synonyms, "Development");
            CustomActivityMetadata.RegisterSynonyms(synonyms, "Development");
            synonyms.RegisterSynonyms(typeof(System.Activities.Statements.Assign), new[] { strings.SaveForLaterDisplayName.ToUpperInvariant(), " " });

            Assert.Equal(new[] { strings.SaveForLaterDisplayName }, synonyms.GetActivitySynonyms(typeof(System.Activities.Statements.Assign)));
            Assert.Equal(new[] { strings.GroupDisplayName }, synonyms.GetActivitySynonyms(typeof(System.Activities.Statements.Sequence)));
            Assert.Empty(synonyms.GetActivitySynonyms(typeof(System.Activities.Statements.Delay)));
        }

        [Fact]
        public void Open_designers_are_found_by_id_and_by_file_and_are_gone_once_removed()
        {
            var repository = new DesignerRepository(() =>
            {
                var designer = new Mock<IWorkflowDesigner>();
                var id = Guid.NewGuid().ToString();
                designer.SetupGet(d => d.UniqueId).Returns(id);
                designer.SetupGet(d => d.FilePath).Returns(@"C:\p\" + id + ".xaml");
                return designer.Object;
            });

            var first = repository.AddDesignerWrapper();
            var second = repository.AddDesignerWrapper();

            Assert.Equal(first, repository.GetDesigner(first).UniqueId);
            Assert.Same(repository.GetDesigner(second), repository.GetDesignerByFilePath((@"C:\p\" + second + ".xaml").ToUpperInvariant()));
            Assert.Null(repository.GetDesignerByFilePath(@"C:\p\Other.xaml"));
            Assert.Equal(2, repository.GetAllDesigners().Count());

            repository.Remove(first);

            Assert.Null(repository.TryGetDesigner(first));
            Assert.Throws<KeyNotFoundException>(() => repository.GetDesigner(first));
            Assert.Single(repository.GetAllDesigners());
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

        [Fact]
        public void A_packages_xaml_migration_adds_its_namespaces_and_references_and_removes_the_rest()
        {
            var fileMigration = new Mock<IXamlFileMigration>();
            XamlMigrationArgs applied = null;
            fileMigration.Setup(m => m.ApplyMigration("Main.xaml", It.IsAny<XamlMigrationArgs>())).Callback<string, XamlMigrationArgs>((f, a) => applied = a);
            var package = new Mock<IAssemblyInfo>();
            package.SetupGet(a => a.Assembly).Returns(typeof(B2_PackageXamlMigration).Assembly);
            var container = new Mock<IAssemblyContainer>();
            container.SetupGet(c => c.Assemblies).Returns(new[] { package.Object });
            var service = new XamlMigrationService(fileMigration.Object);

            service.LoadMigrations(container.Object);
            service.ApplyMigration("Main.xaml");

            Assert.Equal(new[] { "Old.Namespace" }, applied.NamespacesToRemove);
            Assert.Equal(new[] { "Old.Assembly", "System.Runtime.WindowsRuntime" }, applied.AssemblyReferencesToRemove.OrderBy(a => a));
            Assert.Contains("New.Assembly", applied.ImportReferenceToAdd);
            Assert.Contains(service.ImportReferences, r => r.Namespace == "kept.namespace" && r.Assembly == typeof(B2_PackageXamlMigration).Assembly.GetName().Name);
        }
    }
}
