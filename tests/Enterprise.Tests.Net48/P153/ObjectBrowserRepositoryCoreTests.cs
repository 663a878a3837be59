using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Workflow.Services;
using Xunit;

namespace Enterprise.Tests.P153
{
    public class ObjectBrowserRepositoryCoreTests
    {
        private static readonly CancellationToken None = CancellationToken.None;
        private readonly ObjectBrowserRepositoryCore _core = new ObjectBrowserRepositoryCore(new MockFileSystem());
        private readonly LibrarySourceModel _project = new LibrarySourceModel { Id = "project", FolderPath = "/project/.objects" };
        private readonly LibrarySourceModel _machine = new LibrarySourceModel { Id = "machine", FolderPath = "/machine/objects" };

        public ObjectBrowserRepositoryCoreTests() => _core.Reset();

        private Task<ObjectModel> Save(string type, string name, ObjectModel parent, string selectionName = null) =>
            _core.SaveAsync(_project, new ObjectModel { Type = type, Name = name, ParentRef = parent?.Reference, SelectionName = selectionName }, None);

        /// <summary>App → AppVersion → Screen → Element in the project library.</summary>
        private async Task<ObjectModel[]> SaveApplication()
        {
            var app = await Save("App", "Calculator", null, "uia");
            var version = await Save("AppVersion", "1.0.0", app);
            var screen = await Save("Screen", "Main", version);
            var element = await Save("Element", "Equals", screen);
            return new[] { app, version, screen, element };
        }

        [Fact]
        public async Task Saved_objects_are_listed_with_the_selection_name_of_their_application()
        {
            var saved = await SaveApplication();
            var app = saved[0];

            var top = await _core.GetObjectsAsync(_project, null, None);
            Assert.Equal(new[] { ("Calculator", "uia") }, top.Select(o => (o.Name, o.SelectionName)));
            var versions = await _core.GetObjectsAsync(_project, top[0], None);
            Assert.Equal("uia", Assert.Single(versions).SelectionName);

            // An update keeps the stored selection name; only a new App writes one.
            app.Name = "Calc";
            app.SelectionName = "other";
            var updated = await _core.SaveAsync(_project, app, None);
            Assert.Equal(("Calc", "uia", app.Reference), (updated.Name, updated.SelectionName, updated.Reference));
            // A single object takes the selection name of the App above it.
            Assert.Equal("uia", (await _core.GetAsync(_project, saved[3].Reference, None)).SelectionName);
        }

        [Fact]
        public async Task The_recursive_listing_puts_parents_before_their_descendants()
        {
            var saved = await SaveApplication();

            var all = await _core.GetObjectsRecursiveAsync(_project, null, None);
            var metadata = await _core.GetObjectsMetadataRecursiveAsync(_project, null, None);

            Assert.Equal(saved.Select(o => o.Reference), all.Select(o => o.Reference));
            Assert.Equal(saved.Select(o => o.Reference), metadata.Select(o => o.Reference));
            Assert.Null(metadata[0].SelectionName);
        }

        [Fact]
        public async Task A_library_not_yet_opened_lists_nothing_unless_it_may_be_created()
        {
            Assert.Empty(await _core.GetObjectsAsync(_machine, null, None));
            Assert.Null(await _core.GetRepo(_machine));
            Assert.NotNull(await _core.GetRepo(_machine, createIfNotExists: true));
        }

        [Fact]
        public async Task Copying_an_application_copies_its_tree_or_only_itself()
        {
            var saved = await SaveApplication();
            var app = saved[0];

            var copy = await _core.CopyObjectAsync(_project, _machine, app.Reference, app.Clone(), copyChilds: true, None);

            Assert.Equal(("Calculator", "App"), (copy.Name, copy.Type));
            var copied = await _core.GetObjectsRecursiveAsync(_machine, null, None);
            Assert.Equal(new[] { "Calculator", "1.0.0", "Main", "Equals" }, copied.Select(o => o.Name));

            var other = new LibrarySourceModel { Id = "other", FolderPath = "/other" };
            await _core.CopyObjectAsync(_project, other, app.Reference, app.Clone(), copyChilds: false, None);
            Assert.Equal(new[] { "Calculator" }, (await _core.GetObjectsRecursiveAsync(other, null, None)).Select(o => o.Name));
        }

        [Fact]
        public async Task A_screen_copied_where_its_application_is_missing_brings_its_application_and_version()
        {
            var screen = (await SaveApplication())[2];

            await _core.CopyObjectAsync(_project, _machine, screen.Reference, screen.Clone(), copyChilds: true, None);

            var copied = await _core.GetObjectsRecursiveAsync(_machine, null, None);
            Assert.Equal(new[] { ("App", "Calculator"), ("AppVersion", "1.0.0"), ("Screen", "Main"), ("Element", "Equals") },
                copied.Select(o => (o.Type, o.Name)));
        }
    }
}
