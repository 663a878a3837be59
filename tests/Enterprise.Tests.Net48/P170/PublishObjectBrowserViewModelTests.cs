using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.Plugin.ProjectPackager.Publish.Models;
using UiPath.Studio.Plugin.ProjectPackager.Publish.ViewModels;
using UiPath.Studio.Plugin.ProjectPackager.Publish.ViewModels.ObjectBrowser;
using UiPath.Studio.Plugin.Workflow.Contracts.Publish.Interfaces;
using UiPath.Studio.Shared.Publish.Models;
using Xunit;

namespace Enterprise.Tests.P170
{
    public class PublishObjectBrowserViewModelTests
    {
        private sealed class Application : IObjectBase
        {
            public string Name { get; set; }
        }

        private sealed class Publisher : IObjectPublisher
        {
            public Dictionary<string, (string Name, string Reference)[]> Versions { get; } = new Dictionary<string, (string, string)[]>();
            public List<string> Saved { get; private set; }
            public NugetFileGroup Files { get; } = new NugetFileGroup("/tmp/objects", "**/*", "content/.objects");

            public Task<IEnumerable<IObjectBase>> GetApplicationsForPublish() =>
                Task.FromResult(Versions.Keys.Select(name => (IObjectBase)new Application { Name = name }));

            public Task<IEnumerable<(string Name, string Reference)>> GetVersionsToPublish(IObjectBase application) =>
                Task.FromResult<IEnumerable<(string, string)>>(Versions[application.Name]);

            public string GetLibraryId() => "library-1";
            public void SaveObjects(List<string> references) => Saved = references;
            public NugetFileGroup GetNugetFiles() => Files;
        }

        private sealed class History : IPublishSettingsHistoryService
        {
            public List<PublishObjectLibraryEntry> Entries { get; } = new List<PublishObjectLibraryEntry>();
            public IEnumerable<PublishObjectLibraryEntry> GetObjectLibraryEntries() => Entries;
            public void AddObjectLibraryEntry(PublishObjectLibraryEntry entry) => Entries.Add(entry);
            public void ClearObjectLibraryEntries() => Entries.Clear();

            // The package names, feeds and certificate are other pages' history.
            public string LastCertificatePath { get; set; }
            public string LastTimestamper { get; set; }
            public string LastPublishBrowseInitialFolder { get; set; }
            public IEnumerable<string> GetPackageNames(PublishOutputType publishOutputType) => throw new NotSupportedException();
            public void AddPackageName(string packageName, PublishOutputType publishOutputType) => throw new NotSupportedException();
            public void ClearPackageNames(PublishOutputType publishOutputType) => throw new NotSupportedException();
            public IReadOnlyCollection<PublishUriEntry> GetCustomPublishLocations(PublishOutputType publishOutputType) => throw new NotSupportedException();
            public void AddPublishCustomLocation(PublishUriEntry entry, PublishOutputType publishOutputType) => throw new NotSupportedException();
            public void ClearPublishCustomLocations(PublishOutputType publishOutputType) => throw new NotSupportedException();
            public void SetLastUsedPublishTarget(FeedModel feed, PublishOutputType publishOutputType) => throw new NotSupportedException();
            public PublishUriEntry GetPredefinedCustomPublishLocation(PublishOutputType publishOutputType) => throw new NotSupportedException();
            public void SetPredefinedCustomPublishLocation(PublishUriEntry entry, PublishOutputType publishOutputType) => throw new NotSupportedException();
        }

        private sealed class MessageBoxes : IMessageBoxService
        {
            public List<string> Errors { get; } = new List<string>();
            public void ShowError(string message) => Errors.Add(message);
            public bool? ShowQuestion(string message) => throw new NotSupportedException();
            public IMessageBoxBuilder Error(string message) => null;
            public IMessageBoxBuilder GetBuilder(string message, string caption) => null;
        }

        private sealed class Context : IPublishContext
        {
            public ProjectPublishSettings Model { get; } = new ProjectPublishSettings();
        }

        private readonly Publisher _publisher = new Publisher();
        private readonly History _history = new History();
        private readonly MessageBoxes _messageBoxes = new MessageBoxes();
        private readonly Context _context = new Context();

        private async Task<PublishObjectBrowserViewModel> Page()
        {
            _context.Model.ObjectPublisher = _publisher;
            var page = new PublishObjectBrowserViewModel(_context, null, null, null, _history, _messageBoxes);
            await page.InitializeAsync();
            return page;
        }

        [Fact]
        public async Task Without_history_each_application_starts_with_its_highest_version_checked_and_empty_ones_are_left_out()
        {
            _publisher.Versions["Portal"] = new[] { ("1.0", "p1"), ("2.0", "p2") };
            _publisher.Versions["Empty"] = new (string, string)[0];

            var page = await Page();

            var portal = Assert.Single(page.Applications);
            Assert.Equal(("Portal", "p2", true), (portal.Name, portal.SelectedVersion.Reference, portal.SelectedVersion.IsSelected));
            Assert.Equal("Object library", page.Title);
            Assert.True(page.IsAllChecked);
            Assert.True(page.IsValid);
        }

        [Fact]
        public async Task With_several_applications_only_versions_from_the_history_start_checked()
        {
            _publisher.Versions["Portal"] = new[] { ("1.0", "p1"), ("2.0", "p2") };
            _publisher.Versions["Billing"] = new[] { ("1.0", "b1") };
            _history.Entries.Add(new PublishObjectLibraryEntry { LibraryId = "library-1", VersionReferences = new[] { "p1" } });

            var page = await Page();

            var portal = page.Applications.Single(a => a.Name == "Portal");
            var billing = page.Applications.Single(a => a.Name == "Billing");
            Assert.Equal(("p1", true), (portal.SelectedVersion.Reference, portal.SelectedVersion.IsSelected));
            Assert.Equal(("b1", false), (billing.SelectedVersion.Reference, billing.SelectedVersion.IsSelected));
            Assert.False(page.IsAllChecked);

            page.IsAllChecked = true;
            Assert.True(billing.SelectedVersion.IsSelected);

            // Switching the version moves the check to it and clears the others.
            portal.SelectedVersion = portal.Versions.Single(v => v.Reference == "p2");
            Assert.Equal(new[] { false, true }, portal.Versions.Select(v => v.IsSelected));
        }

        [Fact]
        public async Task The_highest_version_is_found_by_its_number_and_a_remembered_version_is_selected_before_it()
        {
            _publisher.Versions["Portal"] = new[] { ("9.0", "p9"), ("10.0", "p10") };
            _publisher.Versions["Billing"] = new[] { ("2.0", "b2"), ("1.0", "b1") };
            _history.Entries.Add(new PublishObjectLibraryEntry { LibraryId = "library-1", VersionReferences = new[] { "b1" } });

            var page = await Page();

            var portal = page.Applications.Single(a => a.Name == "Portal");
            var billing = page.Applications.Single(a => a.Name == "Billing");
            Assert.Equal(("p10", false), (portal.SelectedVersion.Reference, portal.SelectedVersion.IsSelected));
            Assert.Equal(("b1", true), (billing.SelectedVersion.Reference, billing.SelectedVersion.IsSelected));
        }

        [Fact]
        public async Task Saving_remembers_the_checked_versions_and_hands_them_to_the_publisher()
        {
            _publisher.Versions["Portal"] = new[] { ("1.0", "p1") };
            _publisher.Versions["Billing"] = new[] { ("1.0", "b1") };
            _history.Entries.Add(new PublishObjectLibraryEntry { LibraryId = "library-1", VersionReferences = new[] { "b1" } });
            var page = await Page();

            Assert.True(page.CanSave());
            page.Save();

            Assert.Equal(new[] { "b1" }, _history.Entries.Last().VersionReferences);
            Assert.Equal(new[] { "b1" }, _publisher.Saved);
            Assert.Same(_publisher.Files, Assert.Single(_context.Model.NugetFileGroups));
        }

        [Fact]
        public async Task Nothing_checked_makes_the_page_invalid_and_saving_is_refused()
        {
            _publisher.Versions["Portal"] = new[] { ("1.0", "p1") };
            var page = await Page();

            page.Applications.Single().SelectedVersion.IsSelected = false;

            Assert.True(page.ShowError);
            Assert.False(page.IsValid);
            Assert.False(page.CanSave());
            Assert.Equal(UiPath.Studio.Plugin.ProjectPackager.LocalizationResources.strings.PublishWindow_UiDescriptors_NoDescriptorsFound, Assert.Single(_messageBoxes.Errors));

            page.ClearHistory();
            Assert.Empty(_history.Entries);
        }
    }
}
