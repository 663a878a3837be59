using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Windows.Input;
using Moq;
using UiPath.Project.ProjectData;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Publish.Services;
using UiPath.Studio.App.Desktop.Publish.ViewModels;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Publish;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Project.Settings;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Plugin.Workflow.Publish;
using UiPath.Studio.Plugin.Workflow.Publish.ViewModels;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Tests.Common;
using UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.ProjectPackager.Publish.Models;
using UiPath.Studio.Shared.Publish.Models;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>
    /// The publish wizard: its view model built as the wizard builder builds it (through the studio's
    /// container), the pages it collects, their validity, clearing the history and confirming; and the
    /// publish options page (the feed, the custom feed's address and key with their history).
    /// </summary>
    public class Pub_PublishWizardTests
    {
        private static readonly FeedModel Tenant = new FeedModel { Name = "Tenant", FeedUrl = "https://server.example/tenant", PublishTarget = PublishTarget.Orchestrator };

        private readonly Mock<IPublishSettingsHistoryService> _history = new Mock<IPublishSettingsHistoryService>();
        private readonly ProjectPublishSettings _settings = new ProjectPublishSettings
        {
            PackageName = "Invoices",
            PublishOutputType = PublishOutputType.Library,
            PredefinedFeedModels = new[] { Tenant },
        };

        public Pub_PublishWizardTests()
        {
            ProjectVersion.TryParse("1.0.0", out var version);
            _settings.NewVersion = version;
            _history.Setup(h => h.GetCustomPublishLocations(PublishOutputType.Library)).Returns(new[]
            {
                new PublishUriEntry("https://custom.example/v3", "key-1"),
                new PublishUriEntry("https://other.example/v3", "key-2"),
            });
            _history.Setup(h => h.GetPackageNames(PublishOutputType.Library)).Returns(new[] { "Invoices" });
        }

        /// <summary>The recommendation picks the custom feed, offered with the address published to last.</summary>
        private static IFeedRecommendationService Recommendation()
        {
            var recommendation = new Mock<IFeedRecommendationService>();
            recommendation.Setup(r => r.GetFeed(It.IsAny<IEnumerable<FeedModel>>(), It.IsAny<PublishOutputType>()))
                .Returns((IEnumerable<FeedModel> feeds, PublishOutputType _) => feeds.First(f => f.PublishTarget == PublishTarget.Custom));
            recommendation.Setup(r => r.GetCustomFeedUri(It.IsAny<PublishOutputType>())).Returns(new PublishUriEntry("https://custom.example/v3", "key-1"));
            return recommendation.Object;
        }

        private PublishOptionsViewModel OptionsPage(IPublishFeedsViewModel feeds, IWorkflowProjectModel project = null)
        {
            var context = new PublishContext(project ?? new Mock<IWorkflowProjectModel>().Object, _settings, new PublishUiSettings(), new MockFileSystem());
            return new PublishOptionsViewModel(context, null, null, null, _history.Object, feeds, validator => new FeedUrlValidationRule(validator));
        }

        private static PublishWizardViewModel Wizard(ProjectPublishSettings settings, IWorkflowProjectModel project) =>
            new PublishWizardViewModel(settings, (p, m, ui) => new PublishContext(p, m, ui, new MockFileSystem()),
                Mock.Of<IProjectLoaderService>(l => l.CurrentProject == project), new CommandFactory(null));

        [Fact]
        public void The_wizard_built_through_the_container_collects_its_pages_follows_their_validity_clears_their_history_and_saves_them_on_confirm()
        {
            var locator = ServiceLocator.New();
            locator.RegisterInstance(Mock.Of<IProjectLoaderService>(l => l.CurrentProject == new Mock<IWorkflowProjectModel>().Object));
            locator.RegisterInstance<ICommandFactory>(new CommandFactory(null));
            locator.RegisterInstance<IFileSystem>(new MockFileSystem());
            // The shortcut service's members take WPF key gestures, which Mono lacks; the pages only keep it.
            locator.RegisterType<IShortcutService>(_ => null, RegistrationType.Transient);
            locator.RegisterInstance(_history.Object, typeof(IPublishSettingsHistoryService), typeof(IPackagePropertiesHistoryService));
            locator.RegisterInstance(Recommendation());
            locator.RegisterType<IPublishFeedsViewModel, PublishFeedsViewModel>(RegistrationType.Transient);
            locator.RegisterType<IPublishContext, PublishContext>(RegistrationType.Transient);
            locator.RegisterType<IPublishWizardViewModel, PublishWizardViewModel>(RegistrationType.Transient);
            locator.RegisterType<IPackagePropertiesViewModel, PackagePropertiesViewModel>(RegistrationType.Transient);
            locator.RegisterType<IPublishOptionsViewModel, PublishOptionsViewModel>(RegistrationType.Transient);

            // As the wizard builder does: the wizard from the settings, then each page from its context and command.
            var wizard = locator.ResolveType<Func<ProjectPublishSettings, IPublishWizardViewModel>>()(_settings);
            var packagePage = locator.ResolveType<Func<IPublishContext, ICommand, IPackagePropertiesViewModel>>()(wizard.PublishContext, wizard.ClearHistoryCommand);
            var optionsPage = locator.ResolveType<Func<IPublishContext, ICommand, IPublishOptionsViewModel>>()(wizard.PublishContext, wizard.ClearHistoryCommand);
            wizard.AddWizardPageViewModel(packagePage);
            wizard.AddWizardPageViewModel(optionsPage);
            wizard.InitializeAsync().GetAwaiter().GetResult();

            Assert.Same(_settings, wizard.PublishContext.Model);
            Assert.Same(wizard.ClearHistoryCommand, ((PublishOptionsViewModel)optionsPage).ClearHistoryCommand);
            Assert.True(wizard.IsValid);
            var raised = 0;
            ((System.ComponentModel.INotifyPropertyChanged)wizard).PropertyChanged += (_, e) => raised += e.PropertyName == nameof(wizard.IsValid) ? 1 : 0;
            optionsPage.FeedUrl = "not a feed";
            Assert.False(wizard.IsValid);
            Assert.True(raised > 0);
            optionsPage.FeedUrl = "https://other.example/v3";
            Assert.True(wizard.IsValid);

            Assert.True(wizard.ConfirmPublish());
            _history.Verify(h => h.AddPackageName("Invoices", PublishOutputType.Library), Times.Once);
            _history.Verify(h => h.AddPublishCustomLocation(It.Is<PublishUriEntry>(e => e.PublishUri == "https://other.example/v3" && e.ApiKey == "key-2"), PublishOutputType.Library), Times.Once);

            wizard.ClearHistoryCommand.Execute(null);
            _history.Verify(h => h.ClearPackageNames(PublishOutputType.Library), Times.Once);
            _history.Verify(h => h.ClearPublishCustomLocations(PublishOutputType.Library), Times.Once);
            Assert.Empty(optionsPage.FeedUrlHistory);
        }

        [Fact]
        public void Confirming_saves_no_page_while_one_refuses_and_then_saves_every_page()
        {
            var project = new Mock<IWorkflowProjectModel>();
            project.SetupGet(p => p.DisplayName).Returns("Invoices");
            project.SetupGet(p => p.TemplateProjectData).Returns(new TemplateProjectData());
            project.SetupGet(p => p.PublishData).Returns(new PublishData());
            var wizard = Wizard(_settings, project.Object);
            var context = wizard.PublishContext;
            var templatePage = new TemplateInfoViewModel(context, wizard.ClearHistoryCommand, null, null, _history.Object, new MockFileSystem(),
                Mock.Of<IPathConstants>(p => p.CustomProjectTemplatesFolder == @"C:\Templates"));
            wizard.AddWizardPageViewModel(new PackagePropertiesViewModel(context, _history.Object, wizard.ClearHistoryCommand, null, null));
            wizard.AddWizardPageViewModel(templatePage);
            wizard.AddWizardPageViewModel(new PublishOptionsViewModel(context, wizard.ClearHistoryCommand, null, null, _history.Object,
                new PublishFeedsViewModel(Recommendation()), validator => new FeedUrlValidationRule(validator)));

            templatePage.TemplateName = string.Empty;
            Assert.False(wizard.IsValid);
            Assert.False(wizard.ConfirmPublish());
            _history.Verify(h => h.AddPackageName(It.IsAny<string>(), It.IsAny<PublishOutputType>()), Times.Never);
            _history.Verify(h => h.SetLastUsedPublishTarget(It.IsAny<FeedModel>(), It.IsAny<PublishOutputType>()), Times.Never);
            project.Verify(p => p.Rename(It.IsAny<string>()), Times.Never);

            templatePage.TemplateName = "Invoice template";
            Assert.True(wizard.ConfirmPublish());
            _history.Verify(h => h.AddPackageName("Invoices", PublishOutputType.Library), Times.Once);
            project.Verify(p => p.Rename("Invoice template"), Times.Once);
            _history.Verify(h => h.SetLastUsedPublishTarget(_settings.FeedModel, PublishOutputType.Library), Times.Once);
        }

        [Fact]
        public void The_interactive_activities_warning_shows_for_orchestration_and_background_processes_only()
        {
            bool Warns(RuntimeOptions options)
            {
                var project = new Mock<IWorkflowProjectModel>();
                project.SetupGet(p => p.RuntimeOptions).Returns(options);
                var wizard = Wizard(_settings, project.Object);
                Assert.Same(project.Object, wizard.PublishContext.Project);
                Assert.Equal((options.RequiresUserInteraction, options.SupportsPersistence), (wizard.RequiresUserInteraction, wizard.SupportsPersistence));
                return wizard.PublishContext.UiSettings.ShowInteractiveActivitiesWarning;
            }

            Assert.False(Warns(new RuntimeOptions { RequiresUserInteraction = true }));
            Assert.True(Warns(new RuntimeOptions { RequiresUserInteraction = true, SupportsPersistence = true }));
            Assert.True(Warns(new RuntimeOptions { RequiresUserInteraction = false }));

            var noProject = Wizard(_settings, null);
            Assert.True(noProject.RequiresUserInteraction);
            Assert.False(noProject.PublishContext.UiSettings.ShowInteractiveActivitiesWarning);
        }

        [Fact]
        public void The_options_page_keeps_the_custom_feed_address_and_key_in_step_with_the_history_and_records_them_on_save()
        {
            var feeds = new PublishFeedsViewModel(Recommendation());
            var page = OptionsPage(feeds);

            Assert.True(page.IsCustomSelected);
            Assert.Same(feeds.CustomFeed, _settings.FeedModel);
            Assert.Equal(("https://custom.example/v3", "key-1"), (page.FeedUrl, page.ApiKey));
            Assert.Equal(2, page.FeedUrlHistory.Count);
            Assert.True(page.IsValid);
            Assert.True(_settings.PackageXamlDefinitions);

            // A known address brings back its key; a bad one is an error and keeps the key; a new valid one clears it.
            page.FeedUrl = "https://other.example/v3";
            Assert.Equal("key-2", page.ApiKey);
            page.FeedUrl = "not a feed";
            Assert.False(page.IsValid);
            Assert.Equal("key-2", page.ApiKey);
            page.FeedUrl = " https://new.example/v3 ";
            Assert.True(page.IsValid);
            Assert.Equal(string.Empty, page.ApiKey);
            page.ApiKey = "new-key ";

            page.Save();
            _history.Verify(h => h.AddPublishCustomLocation(It.Is<PublishUriEntry>(e => e.PublishUri == "https://new.example/v3" && e.ApiKey == "new-key"), PublishOutputType.Library), Times.Once);
            _history.Verify(h => h.SetLastUsedPublishTarget(feeds.CustomFeed, PublishOutputType.Library), Times.Once);

            // Another target empties the fields and needs no address; only the target is recorded.
            feeds.SelectedFeed = Tenant;
            Assert.False(page.IsCustomSelected);
            Assert.Same(Tenant, _settings.FeedModel);
            Assert.Equal((string.Empty, string.Empty), (page.FeedUrl, page.ApiKey));
            Assert.True(page.IsValid);
            page.Save();
            _history.Verify(h => h.AddPublishCustomLocation(It.IsAny<PublishUriEntry>(), It.IsAny<PublishOutputType>()), Times.Once);
            _history.Verify(h => h.SetLastUsedPublishTarget(Tenant, PublishOutputType.Library), Times.Once);
        }

        [Fact]
        public void Clearing_the_history_empties_the_custom_feed_and_the_stored_feeds_of_the_output_type()
        {
            var feeds = new PublishFeedsViewModel(Recommendation());
            var page = OptionsPage(feeds);

            page.ClearHistory();

            Assert.Equal((string.Empty, string.Empty), (page.FeedUrl, page.ApiKey));
            Assert.Equal((string.Empty, string.Empty), (feeds.CustomFeed.FeedUrl, feeds.CustomFeed.ApiKey));
            Assert.Empty(page.FeedUrlHistory);
            _history.Verify(h => h.ClearPublishCustomLocations(PublishOutputType.Library), Times.Once);
            // The custom feed now needs an address again.
            Assert.False(page.IsValid);
        }

        [Fact]
        public void A_library_publish_starts_from_the_library_settings_of_the_project()
        {
            var file = new WorkflowProject { FilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pubp194", "project.json"), Name = "Lib" };
            var library = new LibraryProjectModel(null, new MockExtendedFileSystem(new Dictionary<string, MockFileData>()), file, null, null,
                Mock.Of<IWebServiceFileSystem>(), null, (model, unmodifiable) => Mock.Of<IWorkflowProjectItemFactory>(), "Library");
            library.Settings.SetValue("LibraryProjectSettings", new LibraryProjectSettings
            {
                IncludeSourcesByDefault = false,
                DefaultActivitiesRootCategories = new List<string> { "Finance", "HR" },
            });

            var page = OptionsPage(new PublishFeedsViewModel(Recommendation()), library);

            Assert.Equal(new[] { "Finance", "HR" }, page.DefaultActivitiesRootCategories);
            Assert.Equal(("Finance", false), (_settings.ActivitiesRootCategory, _settings.PackageXamlDefinitions));
            page.ActivitiesRootCategory = "HR";
            page.PackageXamlDefinitions = true;
            Assert.Equal(("HR", true), (_settings.ActivitiesRootCategory, _settings.PackageXamlDefinitions));
        }
    }
}
