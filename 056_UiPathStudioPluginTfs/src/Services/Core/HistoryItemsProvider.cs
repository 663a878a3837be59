/*
 * Builds the commit history for a workspace path. It asks the version control server for every
 * changeset under that path, including the changes in each. Each changeset becomes a HistoryItem
 * whose file changes are converted through ChangeExtensions, and whose short message is the first
 * line of the comment.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.TeamFoundation.VersionControl.Client;
using UiPath.Studio.Plugin.Tfs.Extensions;
using UiPath.Studio.Plugin.Tfs.Interfaces;
using UiPath.Studio.Plugin.Tfs.Interfaces.Core;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Models;
using UiPath.Studio.SourceControl.Shared.Models;

namespace UiPath.Studio.Plugin.Tfs.Services.Core
{
    public class HistoryItemsProvider : IHistoryItemsProvider
    {
        public IReadOnlyCollection<HistoryItem> Enumerate(IWorkspace workspace, string path = null)
        {
            // With no path given, history covers the whole server tree from its root.
            path = path ?? "$/";
            var history = new QueryHistoryParameters(path, RecursionType.Full)
            {
                IncludeChanges = true
            };

            var changesets = workspace.VersionControlServer.QueryHistory(history);
            var result = changesets.Select(ch => new HistoryItem
            {
                Author = ch.CommitterDisplayName,
                Date = ch.CreationDate,
                Changes = GetChanges(ch),
                CommitMessage = ch.Comment,
                Revision = Revision.FromString(ch.ChangesetId.ToString()),
                ParentRevision = Revision.FromString((ch.ChangesetId - 1).ToString()),
                ShortMessage = GetShortMessage(ch)
            }).ToList();

            return result.AsReadOnly();
        }

        private static System.Collections.ObjectModel.ReadOnlyCollection<IChange> GetChanges(Changeset ch)
        {
            // Only file items are kept; folders and changes with no item are dropped.
            return ch.Changes.Where(c => c.Item?.ItemType == ItemType.File).Select(c => c.ToContractsChange()).ToList().AsReadOnly();
        }

        private static string GetShortMessage(Changeset ch)
        {
            // A null comment reads as empty, so ReadLine returns null and the short message is
            // null.
            using (var reader = new StringReader(ch.Comment ?? string.Empty))
            {
                return reader.ReadLine();
            }
        }
    }
}
