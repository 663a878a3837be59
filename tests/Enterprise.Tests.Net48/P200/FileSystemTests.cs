using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.FileSystem;
using UiPath.Studio.App.Desktop.Migration;
using UiPath.Studio.App.FileSystem;
using Xunit;

namespace Enterprise.Tests.P200
{
    public class FileSystemTests
    {
        private static MockFileSystem Project()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddFile("/project/Main.xaml", new MockFileData("main"));
            fileSystem.AddFile("/project/Flows/Sub.xaml", new MockFileData("sub"));
            fileSystem.AddFile("/project/.hidden/Secret.xaml", new MockFileData("secret"));
            fileSystem.AddFile("/project/Hidden.txt", new MockFileData("hidden") { Attributes = FileAttributes.Hidden });
            fileSystem.DirectoryInfo.New("/project/.hidden").Attributes |= FileAttributes.Hidden;
            return fileSystem;
        }

        private static string P(string path) => path.Replace('/', Path.DirectorySeparatorChar);

        [Fact]
        public async Task A_refresh_caches_the_visible_files_and_the_next_one_reports_what_was_added_and_removed()
        {
            var fileSystem = Project();
            var enumerator = new FileSystemBackgroundEnumerator(fileSystem);
            var raised = new List<FilesChangedEventArgs>();
            enumerator.FilesChanged += (s, e) => { raised.Add(e); return Task.CompletedTask; };
            enumerator.Setup(P("/project"));

            await enumerator.Refresh();

            Assert.Equal(new[] { P("/project/Flows/Sub.xaml"), P("/project/Main.xaml") }, enumerator.GetAllCachedVisibleFilesPaths().OrderBy(f => f));
            Assert.Equal(raised[0].AllFiles, enumerator.GetAllCachedVisibleFilesPaths());
            Assert.Empty(raised[0].NewFiles);
            Assert.Empty(enumerator.GetFiles(P("/project/.hidden")));

            fileSystem.File.Delete(P("/project/Main.xaml"));
            fileSystem.AddFile("/project/Flows/New.xaml", new MockFileData("new"));
            await enumerator.Refresh();

            Assert.Equal(new[] { P("/project/Flows/New.xaml") }, raised[1].NewFiles);
            Assert.Equal(new[] { P("/project/Main.xaml") }, raised[1].DeletedFiles);
        }

        [Fact]
        public async Task Before_a_refresh_reads_go_to_the_disk_and_a_pushed_refresh_is_published_by_the_next_one()
        {
            var fileSystem = Project();
            var enumerator = new FileSystemBackgroundEnumerator(fileSystem);
            enumerator.Setup(P("/project"));
            Assert.Equal(3, enumerator.GetFiles(P("/project/.hidden")).Count + enumerator.GetFiles(P("/project")).Count);
            Assert.Empty(enumerator.GetAllCachedVisibleFilesPaths());

            var raised = 0;
            enumerator.FilesChanged += (s, e) => { raised++; return Task.CompletedTask; };
            enumerator.PushRefresh();
            await enumerator.Task;
            Assert.Equal(0, raised);

            fileSystem.AddFile("/project/Later.xaml", new MockFileData("later"));
            await enumerator.Refresh();

            Assert.Equal(1, raised);
            Assert.DoesNotContain(P("/project/Later.xaml"), enumerator.GetAllCachedVisibleFilesPaths());
        }

        [Fact]
        public async Task A_new_root_drops_the_snapshot_pushed_for_the_old_one()
        {
            var fileSystem = Project();
            fileSystem.AddFile("/other/Other.xaml", new MockFileData("other"));
            var enumerator = new FileSystemBackgroundEnumerator(fileSystem);
            enumerator.Setup(P("/project"));
            enumerator.PushRefresh();
            await enumerator.Task;

            enumerator.Setup(P("/other"));
            await enumerator.Refresh();

            Assert.Equal(new[] { P("/other/Other.xaml") }, enumerator.GetAllCachedVisibleFilesPaths());
        }

        private sealed class Migration : MigrationService
        {
            public Migration(MockFileSystem fileSystem) : base(fileSystem)
            {
            }

            public bool File(string source, string destination) => MigrateFile(source, destination);

            public void Directory(string source, string destination) => MigrateDirectory(source, destination);
        }

        [Fact]
        public void Migration_copies_old_settings_and_folders_but_never_over_existing_ones()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddFile("/old/settings.json", new MockFileData("old"));
            fileSystem.AddFile("/new/kept.json", new MockFileData("kept"));
            fileSystem.AddFile("/old/Templates/A/a.xaml", new MockFileData("a"));
            fileSystem.AddDirectory("/existing");
            var migration = new Migration(fileSystem);

            Assert.True(migration.File(P("/old/settings.json"), P("/new/settings.json")));
            Assert.Equal("old", fileSystem.File.ReadAllText(P("/new/settings.json")));
            Assert.False(migration.File(P("/old/settings.json"), P("/new/kept.json")));
            Assert.Equal("kept", fileSystem.File.ReadAllText(P("/new/kept.json")));
            Assert.True(migration.File(P("/old/none.json"), P("/new/none.json")));

            migration.Directory(P("/old/Templates"), P("/new/Templates"));
            migration.Directory(P("/old/Templates"), P("/existing"));
            Assert.Equal("a", fileSystem.File.ReadAllText(P("/new/Templates/A/a.xaml")));
            Assert.Empty(fileSystem.Directory.GetFileSystemEntries(P("/existing")));
        }
    }
}
