using System;
using System.Collections.Generic;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Governance;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shared.Services;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.CLI;
using UiPath.Studio.SourceControl.Shared.CLI.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.Services.Core;
using UiPath.Studio.SourceControl.Shared.Services.UI;
using Xunit;

namespace Enterprise.Tests.P245
{
    public class CommandLineCheckInTests
    {
        private sealed class Arguments : IWorkingDirectoryArgument, IOptionalFilesArgument, ICommitMessage
        {
            public string WorkingDirectory { get; set; }
            public IEnumerable<string> Files { get; set; }
            public string CommitMessage { get; set; }
        }

        private sealed class Context : ICommandLineExecutionContext
        {
            public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
            public void SetValue(string key, object value) => Values[key] = value;

            public bool TryGetValue<T>(string key, out T value)
            {
                var found = Values.TryGetValue(key, out var stored) && stored is T;
                value = found ? (T)stored : default(T);
                return found;
            }
        }

        private sealed class Environment : IEnvironment
        {
            public string CurrentDirectory => Root;

            public string GetFolderPath(System.Environment.SpecialFolder folder) => Root;
        }

        private static readonly string Root = "/repo";
        private readonly MockFileSystem _fileSystem = new MockFileSystem();
        private readonly Provider _provider = new Provider();
        private readonly Output _output = new Output();
        private readonly Context _context = new Context();
        private readonly CommandLineCheckInOperation<Provider> _operation;

        public CommandLineCheckInTests()
        {
            foreach (var name in new[] { "Main.xaml", "Flows/Sub.xaml", "New.xaml", ".settings" })
            {
                _fileSystem.AddFile(_fileSystem.Path.Combine(Root, name), new MockFileData("x"));
            }

            _fileSystem.File.SetAttributes(Path(".settings"), System.IO.FileAttributes.Hidden);
            _provider.ConfiguredFolder = Root;
            _provider.Known.UnionWith(new[] { Path("Main.xaml"), Path("Flows/Sub.xaml"), Path(".settings") });
            _provider.Changes.Add(new Change(Path("Main.xaml")));
            _provider.Changes.Add(new Change(Path("Flows/Sub.xaml")));

            var checkIn = new BaseCheckInUiService<Provider, IFileListCheckInArgsFactory>(_provider, new FileListCheckInArgsFactory(), new Busy(),
                new CommandFactory(), new RelatedChangesService(), new UnversionedFilesService<Provider>(_provider, _fileSystem), null, _output);
            var workingDirectory = new WorkingDirectoryArgumentUtilities(new Environment(), new CaseSensitivePathService(_fileSystem));
            _operation = new CommandLineCheckInOperation<Provider>(_provider, checkIn, workingDirectory, _fileSystem);
        }

        private string Path(string name) => _fileSystem.Path.Combine(Root, name);

        [Fact]
        public async Task Checks_in_the_listed_files_with_the_message_and_remembers_the_folder()
        {
            await _operation.Execute(new Arguments { WorkingDirectory = Root, Files = new[] { "Main.xaml", " New.xaml" }, CommitMessage = "Fix" }, _context);

            Assert.Equal(new[] { Path("Main.xaml"), Path("New.xaml") }, _provider.CheckedIn.Value.Changes.Select(c => c.LocalItemPath).OrderBy(p => p));
            Assert.Equal("Fix", _provider.CheckedIn.Value.Message);
            Assert.Equal(new[] { "open " + Root, "close" }, _provider.Calls);
            Assert.Equal(Root, _context.Values["Directory"]);
            Assert.Single(_output.Lines);
        }

        [Fact]
        public async Task Without_files_every_change_and_visible_unversioned_file_is_checked_in()
        {
            await _operation.Execute(new Arguments { CommitMessage = "All" }, _context);

            Assert.Equal(new[] { Path("Flows/Sub.xaml"), Path("Main.xaml"), Path("New.xaml") },
                _provider.CheckedIn.Value.Changes.Select(c => c.LocalItemPath).OrderBy(p => p, StringComparer.Ordinal));
        }

        [Fact]
        public async Task The_working_directory_is_taken_as_it_is_spelt_on_disk()
        {
            await _operation.Execute(new Arguments { WorkingDirectory = "/REPO", Files = new[] { "main.xaml" }, CommitMessage = "m" }, _context);

            Assert.Equal("open " + Root, _provider.Calls.First());
            Assert.Equal(Path("Main.xaml"), _provider.CheckedIn.Value.Changes.Single().LocalItemPath);
        }

        [Fact]
        public async Task A_folder_that_the_provider_does_not_hold_is_refused_before_it_is_opened()
        {
            _provider.ConfiguredFolder = "/other";

            await Assert.ThrowsAsync<NotSupportedException>(() => _operation.Execute(new Arguments { WorkingDirectory = Root }, _context));
            Assert.Empty(_provider.Calls);
        }

        [Fact]
        public async Task A_failed_check_in_still_closes_the_folder_and_reaches_the_caller()
        {
            _provider.CheckInFailure = new InvalidOperationException("server down");

            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => _operation.Execute(new Arguments { WorkingDirectory = Root, CommitMessage = "m" }, _context));

            Assert.Equal("server down", error.Message);
            Assert.Equal("close", _provider.Calls.Last());
            Assert.Empty(_context.Values);
        }

        [Fact]
        public void Listed_files_without_changes_give_no_arguments_or_the_no_changes_error_when_asked()
        {
            var factory = new FileListCheckInArgsFactory { Files = new[] { Path("Other.xaml") } };
            var changes = new IChange[] { new Change(Path("Main.xaml")) };

            Assert.Null(factory.Create(changes));
            Assert.Throws<NoChangesException>(() => factory.Create(changes, new CheckInCommandArgs { ThrowOnNoChanges = true }));
        }
    }

    public class CheckInOnPublishTests
    {
        private sealed class Governance : ISourceControlGovernanceService, IGovernedValue<bool>
        {
            public bool Value { get; set; }
            public bool AllowEdit => true;
            public IGovernedValue<bool> CheckInBeforePublish => this;
            public event EventHandler GovernanceStateChanged { add { } remove { } }
        }

        private sealed class Behavior : ICheckInOnPublishBehavior
        {
            public Exception Failure { get; set; }
            public List<string> Titles { get; } = new List<string>();

            public Task ShowCheckInDialog(string title)
            {
                Titles.Add(title);
                return Failure == null ? Task.CompletedTask : Task.FromException(Failure);
            }
        }

        private sealed class NoUnversioned : IUnversionedFilesService
        {
            public Task<IEnumerable<System.IO.Abstractions.FileInfoBase>> GetUnversionedFiles(System.IO.Abstractions.DirectoryInfoBase rootDir = null)
                => Task.FromResult(Enumerable.Empty<System.IO.Abstractions.FileInfoBase>());
        }

        private readonly Governance _governance = new Governance { Value = true };
        private readonly Behavior _behavior = new Behavior();
        private readonly Provider _provider = new Provider();
        private readonly CheckInOnPublishService<Provider> _step;

        public CheckInOnPublishTests()
        {
            _step = new CheckInOnPublishService<Provider>(_behavior, () => _provider, () => new NoUnversioned(), _governance);
        }

        private static BeforePublishValidationArgs Args(params string[] files)
            => new BeforePublishValidationArgs { Header = "Step 1 of 2", Files = new Lazy<IReadOnlyCollection<string>>(() => files) };

        [Fact]
        public async Task Published_files_left_with_changes_after_the_check_in_stop_the_publish()
        {
            _provider.Changes.Add(new Change("Main.xaml"));
            _provider.Changes.Add(new Change("Notes.txt"));

            var result = await _step.Execute(Args("Main.xaml", "project.json"));

            Assert.Equal(new[] { "Step 1 of 2" }, _behavior.Titles);
            Assert.Null(result.Result);
            Assert.Contains("Main.xaml", result.ErrorDetails);
            Assert.DoesNotContain("Notes.txt", result.ErrorDetails);
            Assert.False(string.IsNullOrEmpty(result.Error));
        }

        [Fact]
        public async Task Changes_outside_the_published_files_let_it_pass()
        {
            _provider.Changes.Add(new Change("Notes.txt"));

            Assert.True((await _step.Execute(Args("Main.xaml"))).Result);
        }

        [Fact]
        public async Task Without_the_governance_rule_the_step_passes_without_a_check_in()
        {
            _governance.Value = false;
            _provider.Changes.Add(new Change("Main.xaml"));

            Assert.True((await _step.Execute(Args("Main.xaml"))).Result);
            Assert.Empty(_behavior.Titles);
        }

        [Fact]
        public async Task A_cancelled_check_in_cancels_and_nothing_to_check_in_passes()
        {
            _behavior.Failure = new OperationCanceledException();
            Assert.Null((await _step.Execute(Args("Main.xaml"))).Result);

            _behavior.Failure = new NoChangesException();
            Assert.True((await _step.Execute(Args("Main.xaml"))).Result);
        }
    }
}
