using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.TeamFoundation;
using Microsoft.TeamFoundation.VersionControl.Client;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Tfs;
using UiPath.Studio.Plugin.Tfs.Interfaces;
using UiPath.Studio.Plugin.Tfs.Services.Core;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using Xunit;

namespace Enterprise.Tests.P056
{
    public class TfsSessionTests
    {
        [Fact]
        public async Task A_check_in_reports_its_items_as_affected_and_shows_in_the_history()
        {
            using (var repo = new TfsRepository(null, (1, "Main.xaml", "one")))
            {
                var file = Path.Combine(repo.Local, "Main.xaml");
                var result = await repo.Session.ExecuteAndMonitorAffectedItemsAsync(w =>
                    w.PendDelete(new[] { file }, RecursionType.None, LockLevel.None, true) > 0 && repo.Workspace.CheckIn(repo.Workspace.GetPendingChanges(), "Removed\nwith details") > 0);

                Assert.True(result.Success);
                Assert.Contains(file, result.AffectedItems);
                var history = new HistoryItemsProvider().Enumerate(repo.Wrapped, "$/Proj").ToList();
                Assert.Equal(2, history.Count);
                var item = history.Single(h => h.Revision.Value == "2");
                Assert.Equal("Removed", item.ShortMessage);
                Assert.Equal("1", item.ParentRevision.Value);
                var change = Assert.Single(item.Changes);
                Assert.Equal("Main.xaml", change.Description);
                Assert.Equal(Status.Deleted, change.Status);
            }
        }

        [Fact]
        public async Task Statuses_follow_pending_changes_and_local_versions()
        {
            using (var repo = new TfsRepository(null, (1, "Deleted.xaml", "one"), (1, "Untouched.xaml", "one")))
            {
                var deleted = Path.Combine(repo.Local, "Deleted.xaml");
                var untouched = Path.Combine(repo.Local, "Untouched.xaml");
                await repo.Session.ExecuteAsync(w => w.PendDelete(new[] { deleted }, RecursionType.None, LockLevel.None, false));

                var refresh = new GetStatusOptions { RefreshCache = true };
                // A pending change that is no add, rename or edit has no status of its own.
                Assert.Equal(Status.Failed, (await repo.Session.GetStatusAsync(deleted, refresh)).LocalStatus);
                var versioned = await repo.Session.GetStatusAsync(untouched, new GetStatusOptions { RefreshCache = true, FetchServerStatus = true });
                Assert.Equal(Status.Shelved, versioned.LocalStatus);
                Assert.True(versioned.IsUpToDate());
                Assert.Equal(Status.None, (await repo.Session.GetStatusAsync(Path.Combine(repo.Root, "elsewhere.txt"), refresh)).LocalStatus);
            }
        }

        [Fact]
        public async Task A_folder_read_fills_the_cache_that_synchronous_reads_answer_from()
        {
            using (var repo = new TfsRepository(null, (1, "sub/Flow.xaml", "one")))
            {
                var file = Path.Combine(repo.Local, "sub", "Flow.xaml");
                Assert.Equal(Status.None, (await repo.Session.GetStatusAsync(file, runSynchronously: true)).LocalStatus);
                repo.Workspace.PendDelete(new[] { file }, RecursionType.None, LockLevel.None, false);

                await repo.Session.GetStatusAsync(repo.Local, new GetStatusOptions { RefreshCache = true });

                Assert.Equal(Status.Failed, (await repo.Session.GetStatusAsync(file, runSynchronously: true)).LocalStatus);
            }
        }

        [Fact]
        public async Task Getting_latest_into_a_second_workspace_reports_the_retrieved_files()
        {
            using (var first = new TfsRepository(null, (1, "Main.xaml", "one")))
            using (var second = new TfsRepository(first.ServerRoot))
            {

                var result = await second.Session.ExecuteAndMonitorAffectedItemsAsync(_ => second.Workspace.Get() > 0);

                var retrieved = Path.Combine(second.Local, "Main.xaml");
                Assert.Contains(retrieved, result.AffectedItems);
                Assert.Equal("one", File.ReadAllText(retrieved));
            }
        }

        [Fact]
        public async Task An_unreachable_server_marks_the_session_unavailable_and_is_shown_to_the_user()
        {
            using (var repo = new TfsRepository(null, (1, "Main.xaml", "one")))
            {
                var file = Path.Combine(repo.Local, "Main.xaml");
                Directory.Delete(repo.ServerRoot, true);

                var ex = await Assert.ThrowsAsync<TeamFoundationServiceUnavailableException>(
                    () => repo.Session.ExecuteAsync(w => w.VersionControlServer.GetLatestChangesetId()));

                Assert.False(repo.Session.IsServiceAvailable);
                // Synchronous reads stay on the cache while the server is down.
                Assert.Equal(Status.None, (await repo.Session.GetStatusAsync(file, runSynchronously: true)).LocalStatus);
                var shown = Assert.Throws<RecoverableException>(() => ExceptionFactory.WrapAndThrowRecognizedException(ex));
                Assert.True(shown.ShouldDisplayMessage);
                Assert.Contains(ex.Message, shown.Message);
            }
        }

        [Fact]
        public async Task An_argument_error_of_the_client_becomes_an_operation_error()
        {
            using (var repo = new TfsRepository())
            {
                await Assert.ThrowsAsync<TfsOperationException>(() => repo.Session.ExecuteAsync<object>(_ => throw new ArgumentException("bad")));
                Assert.False(repo.Session.IsBusy);
            }
        }
    }
}
