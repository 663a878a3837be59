using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.TeamFoundation;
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
            using (var repo = new TfsRepository())
            {
                var file = repo.Write("Main.xaml", "one");
                var result = await repo.Session.ExecuteAndMonitorAffectedItemsAsync(_ => repo.CheckInNew("First version\nwith details", file) > 0);

                Assert.True(result.Success);
                Assert.Contains(file, result.AffectedItems);
                var history = new HistoryItemsProvider().Enumerate(repo.Wrapped, "$/Proj");
                var item = Assert.Single(history);
                Assert.Equal("First version", item.ShortMessage);
                Assert.Equal("1", item.Revision.Value);
                Assert.Equal("0", item.ParentRevision.Value);
                var change = Assert.Single(item.Changes);
                Assert.Equal("Main.xaml", change.Description);
                Assert.Equal(Status.Added, change.Status);
            }
        }

        [Fact]
        public async Task Statuses_follow_pending_changes_and_local_versions()
        {
            using (var repo = new TfsRepository())
            {
                var edited = repo.Write("Edited.xaml", "one");
                var untouched = repo.Write("Untouched.xaml", "one");
                var same = repo.Write("Same.xaml", "one");
                repo.CheckInNew("base", edited, untouched, same);
                var added = repo.Write("Added.xaml", "new");
                File.WriteAllText(edited, "two");
                await repo.Session.ExecuteAsync(_ => repo.Workspace.PendAdd(added) + repo.Workspace.PendEdit(edited) + repo.Workspace.PendEdit(same));

                var refresh = new GetStatusOptions { RefreshCache = true };
                Assert.Equal(Status.Added, (await repo.Session.GetStatusAsync(added, refresh)).LocalStatus);
                Assert.Equal(Status.Modified, (await repo.Session.GetStatusAsync(edited, refresh)).LocalStatus);
                Assert.Equal(Status.Conflicted, (await repo.Session.GetStatusAsync(same, refresh)).LocalStatus);
                var versioned = await repo.Session.GetStatusAsync(untouched, new GetStatusOptions { RefreshCache = true, FetchServerStatus = true });
                Assert.Equal(Status.Shelved, versioned.LocalStatus);
                Assert.True(versioned.IsUpToDate());
                Assert.Equal(Status.None, (await repo.Session.GetStatusAsync(Path.Combine(repo.Root, "elsewhere.txt"), refresh)).LocalStatus);
            }
        }

        [Fact]
        public async Task A_folder_read_fills_the_cache_that_synchronous_reads_answer_from()
        {
            using (var repo = new TfsRepository())
            {
                var file = repo.Write("sub/Flow.xaml", "one");
                Assert.Equal(Status.None, (await repo.Session.GetStatusAsync(file, runSynchronously: true)).LocalStatus);
                repo.Workspace.PendAdd(file);

                await repo.Session.GetStatusAsync(repo.Local, new GetStatusOptions { RefreshCache = true });

                Assert.Equal(Status.Added, (await repo.Session.GetStatusAsync(file, runSynchronously: true)).LocalStatus);
            }
        }

        [Fact]
        public async Task Getting_latest_into_a_second_workspace_reports_the_retrieved_files()
        {
            using (var first = new TfsRepository())
            using (var second = new TfsRepository(first.ServerRoot))
            {
                first.CheckInNew("base", first.Write("Main.xaml", "one"));

                var result = await second.Session.ExecuteAndMonitorAffectedItemsAsync(_ => second.Workspace.Get() > 0);

                var retrieved = Path.Combine(second.Local, "Main.xaml");
                Assert.Contains(retrieved, result.AffectedItems);
                Assert.Equal("one", File.ReadAllText(retrieved));
            }
        }

        [Fact]
        public async Task A_non_fatal_error_fails_the_operation_with_its_failures()
        {
            using (var repo = new TfsRepository())
            {
                var outside = Path.Combine(repo.Root, "outside.xaml");
                File.WriteAllText(outside, "x");

                var ex = await Assert.ThrowsAsync<TfsOperationException>(() => repo.Session.ExecuteAsync(_ => repo.Workspace.PendAdd(outside)));

                Assert.Equal("ItemNotMappedException", Assert.Single(ex.Failures).Code);
                Assert.False(ex.IsWarning());
                Assert.Null(ExceptionFactory.GetItemExistsFailure(ex));
            }
        }

        [Fact]
        public async Task An_unreachable_server_marks_the_session_unavailable_and_is_shown_to_the_user()
        {
            using (var repo = new TfsRepository())
            {
                var file = repo.Write("Main.xaml", "one");
                repo.CheckInNew("base", file);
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
