/*
 * Reads commit history and tree diffs from a LibGit2Sharp repository that the caller supplies and
 * keeps ownership of. Enumerate lists commits reachable from HEAD. When given an absolute path
 * inside the working directory, it keeps only commits that added or changed that path. Diff turns
 * two revisions into commits and compares their trees, converting each patch entry into an
 * IChange.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using LibGit2Sharp;
using UiPath.Studio.Plugin.Git.Extensions;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Models;
using UiPath.Studio.SourceControl.Shared.Models;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class HistoryItemsProvider : IHistoryItemsProvider
    {
        public IReadOnlyCollection<IChange> Diff(IRepository repository, Revision newer, Revision older)
        {
            // The older side must be a real commit revision. Head and Local are rejected with
            // NotSupportedException.
            if (older == Revision.Head || older == Revision.Local)
            {
                throw new NotSupportedException();
            }

            Commit newerCommit = null;
            if (newer == Revision.Head)
            {
                newerCommit = repository.Head.Tip;
            }
            else
            {
                newerCommit = repository.Lookup<Commit>(newer.Value);
            }
            Commit olderCommit = null;
            // When the older revision is invalid, olderCommit stays null and the newer tree is
            // compared against no tree.
            if (older.IsValid)
            {
                olderCommit = repository.Lookup<Commit>(older.Value);
            }
            return GetChanges(repository, olderCommit, newerCommit);
        }
        public IReadOnlyCollection<HistoryItem> Enumerate(IRepository repository, string path = null)
        {
            var result = new List<HistoryItem>();
            // An unborn HEAD, such as a repository with no commits yet, gives an empty collection.
            if (!repository.Info.IsHeadUnborn)
            {
                // The query is a delegate, so FilterByPath can swap it out before anything is
                // enumerated.
                Func<IEnumerable<Commit>> query = () => repository.Head.Commits;
                if (!string.IsNullOrWhiteSpace(path))
                {
                    query = FilterByPath(repository, path, query);
                }

                foreach (var commit in query())
                {
                    var historyItem = new HistoryItem
                    {
                        Author = commit.Author?.Name,
                        CommitMessage = commit.Message,
                        ShortMessage = commit.MessageShort,
                        Date = commit.Author?.When.LocalDateTime,
                        Revision = Revision.FromString(commit.Sha),
                        ParentRevision = Revision.FromString(commit.Parents.FirstOrDefault()?.Sha),
                    };
                    result.Add(historyItem);
                }
            }

            return new ReadOnlyCollection<HistoryItem>(result);
        }

        private static IEnumerable<Commit> EnumerateCommitsForPath(IRepository repository, string path)
        {
            // Walks from the head; commits lacking the path are skipped and the walk goes on, so
            // history on merged side branches or before a delete-and-restore gap is kept.
            var filter = new CommitFilter { SortBy = CommitSortStrategies.Topological, IncludeReachableFrom = repository.Head };
            foreach (var current in repository.Commits.QueryBy(filter))
            {
                var entry = current.Tree[path];
                if (entry == null)
                {
                    continue;
                }

                // Merge commits, which have two or more parents, are never yielded. A root commit
                // that contains the path is always yielded.
                var length = current.Parents.Count();
                if (length == 0)
                {
                    yield return current;
                }
                else if (length == 1)
                {
                    var parentEntry = current.Parents.Single().Tree[path];
                    // A single-parent commit is yielded when its parent lacks the path, or when
                    // the entry's target differs. For example, if the parent has blob A and this
                    // commit has blob B, the commit is yielded. If both have blob A, it is
                    // skipped.
                    if (parentEntry == null || parentEntry.Target.Id != entry.Target.Id)
                    {
                        yield return current;
                    }
                }
            }
        }

        private static Func<IEnumerable<Commit>> FilterByPath(IRepository repository, string path, Func<IEnumerable<Commit>> query)
        {
            string relativePath;
            var repositoryRoot = repository.GetWorkingDirectory();
            // The path must lie under the repository root and be longer than it. For example, root
            // "C:\repo" and path "C:\repo\a\b.xaml" give "a/b.xaml". A path equal to the root or
            // outside it leaves the query unchanged, so the full history is returned.
            if (path?.StartsWith(repositoryRoot) == true && path.Length > repositoryRoot.Length)
            {
                // The +1 skips the separator after the root. Backslashes become forward slashes to
                // match tree entry paths.
                relativePath = path.Substring(repositoryRoot.Length + 1).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                query = () => EnumerateCommitsForPath(repository, relativePath).Distinct();
            }

            return query;
        }

        private static IReadOnlyCollection<IChange> GetChanges(IRepository repository, Commit older, Commit newer)
        {
            // newer must be non-null, since its Tree is read directly. older may be null.
            var diff = repository.Diff.Compare<Patch>(older?.Tree, newer.Tree).Select(entry => entry.ToChange()).ToList();
            return new ReadOnlyCollection<IChange>(diff);
        }
    }
}
