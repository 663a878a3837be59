using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Plugin.Git;
using UiPath.Studio.Plugin.Git.Extensions;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Services.Core;
using UiPath.Studio.Plugin.Git.ViewModels;
using UiPath.Studio.Plugin.Git.Wrappers;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.Interfaces;
using Xunit;
using Status = UiPath.Studio.SourceControl.Contracts.Interfaces.Status;

namespace Enterprise.Tests.P396
{
    /// <summary>
    /// A repository in a folder of its own, with a local author, removed afterwards.
    /// </summary>
    public sealed class TempRepository : IDisposable
    {
        public TempRepository()
        {
            Root = Path.Combine(Path.GetTempPath(), "p396-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Repository.Init(Root);
            using (var repository = new Repository(Root))
            {
                repository.Config.Set("user.name", "Tester", ConfigurationLevel.Local);
                repository.Config.Set("user.email", "tester@example.com", ConfigurationLevel.Local);
            }
        }

        public string Root { get; }

        public string Write(string relativePath, string text)
        {
            var path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            foreach (var file in Directory.EnumerateFiles(Root, "*", SearchOption.AllDirectories))
            {
                File.SetAttributes(file, FileAttributes.Normal);
            }

            Directory.Delete(Root, true);
        }
    }

    /// <summary>What the studio host hands in: the user's folders, here the test's own.</summary>
    internal sealed class FolderEnvironment : IEnvironment
    {
        private readonly string _folder;

        public FolderEnvironment(string folder) => _folder = folder;

        public string CurrentDirectory => _folder;

        public string GetFolderPath(Environment.SpecialFolder folder) => _folder;
    }

    public class GitPluginTests
    {
        private static readonly IFileSystem FileSystem = new FileSystem();

        public GitPluginTests()
        {
            // The runner loads the assemblies from a shadow copy, where Mono looks for the native
            // Git library beside them: the plug-in's build puts it beside the originals.
            var shadowFolder = Path.GetDirectoryName(typeof(Repository).Assembly.Location);
            var buildFolder = Path.GetDirectoryName(new Uri(typeof(GitPluginTests).Assembly.CodeBase).LocalPath);
            foreach (var library in Directory.EnumerateFiles(buildFolder, "libgit2-*.so"))
            {
                var target = Path.Combine(shadowFolder, Path.GetFileName(library));
                if (!File.Exists(target))
                {
                    File.Copy(library, target);
                }
            }
        }

        private static GitSession OpenSession(string root, string profileFolder)
        {
            var statusService = new RepositoryStatusService(path => new Repository(path));
            return new GitSession(root, (path, options) => new Repository(path, options), new ProducerConsumerPair(),
                new ItemStatusService(FileSystem, statusService), new RepositoryAttributesService(FileSystem),
                new RepositoryConfig(FileSystem, new FolderEnvironment(profileFolder)));
        }

        private static GetChangesService ChangesService() =>
            new GetChangesService(FileSystem, new RepositoryStatusService(path => new Repository(path)));

        [Fact]
        public async Task Commit_stages_the_selected_changes_commits_them_and_leaves_no_change()
        {
            using (var repo = new TempRepository())
            {
                var session = OpenSession(repo.Root, repo.Root);
                repo.Write("Main.xaml", "<Activity />");
                using (var repository = new Repository(repo.Root))
                {
                    Commands.Stage(repository, "Main.xaml");
                }

                var changes = (await ChangesService().GetChangesAsync(session)).ToList();
                var change = Assert.Single(changes);
                Assert.Equal(Status.Added, change.Status);

                var result = await new CommitService(new CommandsWrapper(), new RepositoryConfig(FileSystem, new FolderEnvironment(repo.Root)))
                    .CommitAsync(session, changes, new CommitArgs { CommitMessage = "First", SelectedChanges = changes.ToArray() });

                Assert.Contains(change.LocalItemPath, result.AffectedItems);
                Assert.Empty(await ChangesService().GetChangesAsync(session));
                using (var repository = new Repository(repo.Root))
                {
                    Assert.Equal("First\n", repository.Head.Tip.Message);
                    Assert.Equal("Tester", repository.Head.Tip.Author.Name);
                }
            }
        }

        [Fact]
        public async Task Commit_without_a_message_is_refused_before_anything_is_staged()
        {
            using (var repo = new TempRepository())
            {
                var session = OpenSession(repo.Root, repo.Root);
                repo.Write("Main.xaml", "x");
                var service = new CommitService(new CommandsWrapper(), new RepositoryConfig(FileSystem, new FolderEnvironment(repo.Root)));

                await Assert.ThrowsAsync<ArgumentNullException>(() => service.CommitAsync(session, new UiPath.Studio.SourceControl.Contracts.Interfaces.IChange[0], new CommitArgs { CommitMessage = " " }));
                using (var repository = new Repository(repo.Root))
                {
                    Assert.Equal(FileStatus.NewInWorkdir, repository.RetrieveStatus("Main.xaml"));
                }
            }
        }

        [Fact]
        public async Task Changes_leave_out_untracked_files_and_report_edits_and_renames()
        {
            using (var repo = new TempRepository())
            {
                var session = OpenSession(repo.Root, repo.Root);
                repo.Write("Edited.xaml", "one");
                repo.Write("Old.xaml", "a file that moves along with its content");
                using (var repository = new Repository(repo.Root))
                {
                    CommitAll(repository, "base");
                    File.WriteAllText(Path.Combine(repo.Root, "Edited.xaml"), "two");
                    Commands.Move(repository, "Old.xaml", "New.xaml");
                }

                repo.Write("Untracked.xaml", "new");

                var changes = (await ChangesService().GetChangesAsync(session)).ToDictionary(c => Path.GetFileName(c.LocalItemPath));

                Assert.Equal(new[] { "Edited.xaml", "New.xaml" }, changes.Keys.OrderBy(k => k));
                Assert.Equal(Status.Modified, changes["Edited.xaml"].Status);
                Assert.Equal(Status.Renamed, changes["New.xaml"].Status);
                Assert.Equal("Old.xaml", Path.GetFileName(changes["New.xaml"].OriginalItemPath));
            }
        }

        [Fact]
        public async Task Provider_opens_the_repository_that_holds_the_project_folder()
        {
            using (var repo = new TempRepository())
            {
                var project = Path.GetDirectoryName(repo.Write(Path.Combine("Project", "project.json"), "{}"));
                var provider = new GitSourceControl(root => OpenSession(root, repo.Root), new RepositoryInit(), null);

                Assert.True(provider.IsConfigured(project));
                await provider.SetWorkingFolder(project);

                Assert.True(provider.IsInitialized());
                Assert.Equal(project, provider.WorkingFolder);
                Assert.False(provider.IsRepositoryRoot);
                Assert.Equal(repo.Root.TrimEnd(Path.DirectorySeparatorChar), provider.GetCurrentSession().WorkingDirectory);

                var outside = Path.Combine(Path.GetTempPath(), "p396-none-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(outside);
                try
                {
                    Assert.False(provider.IsConfigured(outside));
                }
                finally
                {
                    Directory.Delete(outside);
                }
            }
        }

        [Fact]
        public async Task Disconnect_closes_the_working_folder_and_removes_only_the_repository_folder()
        {
            using (var repo = new TempRepository())
            {
                var project = repo.Root;
                repo.Write("Main.xaml", "x");
                var provider = new GitSourceControl(root => OpenSession(root, repo.Root), new RepositoryInit(), null);
                await provider.SetWorkingFolder(project);

                await new DisconnectService(provider, FileSystem).Disconnect(repo.Root);

                Assert.False(Directory.Exists(Path.Combine(repo.Root, ".git")));
                Assert.True(File.Exists(Path.Combine(repo.Root, "Main.xaml")));
                Assert.Null(provider.WorkingFolder);
                Assert.False(provider.IsInitialized());
            }
        }

        private static Commit CommitAll(Repository repository, string message)
        {
            Commands.Stage(repository, "*");
            var author = new Signature("Tester", "tester@example.com", DateTimeOffset.Now);
            return repository.Commit(message, author, author);
        }

        [Fact]
        public void A_lone_commit_counts_every_file_in_its_folders_as_changed()
        {
            using (var repo = new TempRepository())
            using (var repository = new Repository(repo.Root))
            {
                var files = new[] { repo.Write(Path.Combine("Flows", "Login.xaml"), "a"), repo.Write("Main.xaml", "b") };

                var changed = new CompareCommitsService(FileSystem).EnumerateChangedFiles(repository, null, CommitAll(repository, "base"));

                Assert.Equal(files, changed.OrderBy(p => p, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void Exporting_a_binary_file_from_a_commit_writes_its_bytes_unchanged()
        {
            using (var repo = new TempRepository())
            using (var repository = new Repository(repo.Root))
            {
                var bytes = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0xFF, 0xFE, 0x80 };
                File.WriteAllBytes(Path.Combine(repo.Root, "logo.png"), bytes);
                CommitAll(repository, "add");
                var exportPath = Path.Combine(repo.Root, "export", "logo.png");

                Assert.True(new ExportItemService(null, FileSystem).Export(repository, "logo.png", exportPath, UiPath.Studio.SourceControl.Contracts.Models.Revision.Head));
                Assert.Equal(bytes, File.ReadAllBytes(exportPath));
            }
        }

        [Fact]
        public void A_file_history_goes_on_past_a_delete_and_restore()
        {
            using (var repo = new TempRepository())
            using (var repository = new Repository(repo.Root))
            {
                var main = repo.Write("Main.xaml", "a");
                CommitAll(repository, "add");
                Commands.Remove(repository, "Main.xaml");
                repo.Write("Other.xaml", "o");
                CommitAll(repository, "delete");
                repo.Write("Main.xaml", "b");
                CommitAll(repository, "restore");

                var history = new HistoryItemsProvider().Enumerate(repository, main);

                Assert.Equal(new[] { "restore", "add" }, history.Select(h => h.ShortMessage));
            }
        }

        [Fact]
        public void Git_file_states_map_to_the_source_control_statuses()
        {
            Assert.Equal(Status.Unchanged, FileStatus.Unaltered.FileToContractsStatus());
            Assert.Equal(Status.Added, FileStatus.NewInIndex.FileToContractsStatus());
            Assert.Equal(Status.Untracked, FileStatus.NewInWorkdir.FileToContractsStatus());
            Assert.Equal(Status.Modified, (FileStatus.ModifiedInIndex | FileStatus.ModifiedInWorkdir).FileToContractsStatus());
            Assert.Equal(Status.Deleted, FileStatus.DeletedFromWorkdir.FileToContractsStatus());
            Assert.Equal(Status.Renamed, FileStatus.RenamedInIndex.FileToContractsStatus());
            Assert.Equal(Status.MovedAndChanged, (FileStatus.RenamedInIndex | FileStatus.ModifiedInWorkdir).FileToContractsStatus());
            Assert.Equal(Status.Conflicted, (FileStatus.Conflicted | FileStatus.ModifiedInWorkdir).FileToContractsStatus());
            Assert.Equal(Status.Ignored, FileStatus.Ignored.FileToContractsStatus());
        }

        [Fact]
        public void Remotes_dialog_refuses_empty_invalid_and_duplicate_remotes()
        {
            var vm = new RemotesManagerViewModel(new CommandFactory(null));
            vm.Init(new[]
            {
                new UiPath.Studio.Plugin.Git.Branches.Models.RemoteModel { Name = "origin", Url = "https://example.com/a.git" },
                new UiPath.Studio.Plugin.Git.Branches.Models.RemoteModel { Name = "backup", Url = "https://example.com/b.git" },
            });

            Assert.True(vm.OkCommand.CanExecute(null));

            var backup = vm.ItemsManager.Items[1];
            backup.Name = "";
            Assert.False(vm.OkCommand.CanExecute(null));
            Assert.False(string.IsNullOrEmpty(vm.OkCommandTooltip));

            backup.Name = "bad name..";
            Assert.False(vm.OkCommand.CanExecute(null));

            backup.Name = "origin";
            Assert.False(vm.OkCommand.CanExecute(null));

            backup.Name = "backup";
            backup.Url = "";
            Assert.False(vm.OkCommand.CanExecute(null));
        }

        [Fact]
        public async Task Remotes_dialog_marks_one_default_remote()
        {
            var vm = new RemotesManagerViewModel(new CommandFactory(null));
            var origin = new UiPath.Studio.Plugin.Git.Branches.Models.RemoteModel { Name = "origin", Url = "https://example.com/a.git" };
            vm.Init(new[] { origin, new UiPath.Studio.Plugin.Git.Branches.Models.RemoteModel { Name = "backup", Url = "git@example.com:b.git" } }, origin);

            Assert.True(vm.ItemsManager.Items[0].IsDefault);
            await vm.SetDefaultCommandExecute(vm.ItemsManager.Items[1]);

            Assert.False(vm.ItemsManager.Items[0].IsDefault);
            Assert.True(vm.ItemsManager.Items[1].IsDefault);
            Assert.Same(vm.ItemsManager.Items[1], vm.DefaultRemote);
        }
    }
}
