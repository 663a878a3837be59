/*
 * Lists history items for a repository, optionally narrowed by a path that defaults to null. It
 * also turns the difference between a newer and an older revision into a read-only collection of
 * changes.
 */
using System.Collections.Generic;
using LibGit2Sharp;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Models;
using UiPath.Studio.SourceControl.Shared.Models;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
    public interface IHistoryItemsProvider
    {
        IReadOnlyCollection<HistoryItem> Enumerate(IRepository repository, string path = null);
        IReadOnlyCollection<IChange> Diff(IRepository repository, Revision newer, Revision older);
    }
}
