/*
 * Walks the user through Git conflicts left in the session's repository by a rebase or a merge.
 * SolveConflicts picks the mode. SolveCurrentStep then reads the index conflicts once and handles
 * each one in turn: a file that exists on only one side gets a keep-or-delete prompt, and a file
 * on both sides opens a whole-file diff. Each handled conflict is then staged, and a rebase
 * repeats this after every Continue that stops on conflicts. Cancelling any dialog raises
 * OperationCanceledException, which SolveConflicts catches to abort the operation before
 * rethrowing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Studio.App.Desktop.LocalizationResources;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.Branches.Models;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Plugin.Git.LocalizationResources;
using UiPath.Studio.SourceControl.Shared;
using System.IO.Abstractions;
using System.Windows;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class ConflictsUiService : IConflictsUiService
    {
        private readonly IAbortService _abortService;
        private readonly ICommandsWrapper _commandsWrapper;
        private readonly IDiffService _diffService;
        private readonly IGitExportItemService _exportItemService;
        private readonly IFileSystem _fileSystem;
        private readonly IMergeService _mergeService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IRebaseService _rebaseService;
        private readonly ISignatureUiService _signatureUiService;

        public ConflictsUiService(IDiffService diffService,
                                  IRebaseService rebaseService,
                                  IMergeService mergeService,
                                  IAbortService abortService,
                                  ISignatureUiService signatureUiService,
                                  IGitExportItemService exportItemService,
                                  ICommandsWrapper commandsWrapper,
                                  IFileSystem fileSystem,
                                  IMessageBoxService messageBoxService)
        {
            _diffService = diffService;
            _rebaseService = rebaseService;
            _mergeService = mergeService;
            _abortService = abortService;
            _signatureUiService = signatureUiService;
            _exportItemService = exportItemService;
            _commandsWrapper = commandsWrapper;
            _fileSystem = fileSystem;
            _messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Rebase is checked before merge. If the repository is in neither state, the method
        /// returns without doing anything.
        /// </summary>
        public async Task SolveConflicts(IGitSession session)
        {
            try
            {
                if (await session.ExecuteAsync(r => _rebaseService.IsInRebase(r)))
                {
                    await SolveRebaseConflicts(session);
                    return;
                }

                if (await session.ExecuteAsync(r => _mergeService.IsInMerge(r)))
                {
                    await SolveMergeConflicts(session);
                    return;
                }
            }
            catch (OperationCanceledException)
            {
                // Any dialog cancelled along the way ends up here: the pending rebase or merge is
                // aborted, and the cancellation still reaches the caller.
                await Abort(session);
                throw;
            }
        }

        private async Task Abort(IGitSession session)
        {
            await session.ExecuteAsync(r =>
            {
                // Errors from the abort are swallowed so that the caller sees the original
                // cancellation rather than an abort failure.
                try
                {
                    _abortService.Abort(r);
                }
                catch
                {
                }

                // The value only gives the lambda a result and is discarded.
                return true;
            });
        }

        private async Task<FileInfoBase> ExportEntry(IGitSession session, IndexEntryModel entry, string exportPath)
        {
            _fileSystem.Path.Combine(session.WorkingDirectory, entry.Path);

            // Writes the blob with the entry's id to exportPath. If the export reports failure, an
            // empty file is written instead, so the returned FileInfo still points at an existing
            // file.
            if (!await session.ExecuteAsync(r => _exportItemService.Export(r, exportPath, entry.Id)))
            {
                _fileSystem.File.WriteAllText(exportPath, string.Empty);
            }
            return _fileSystem.FileInfo.FromFileName(exportPath);
        }

        /// <summary>
        /// Returns a temp path with the conflicted file's extension. For example, a temp name
        /// ending in .tmp and the path Main.xaml give the same temp name ending in .xaml, so the
        /// exported remote copy has the same file type as the local one.
        /// </summary>
        private string GetTempFileWithSameExtension(string path)
        {
            var ext = _fileSystem.Path.GetExtension(path);
            var tmp = _fileSystem.Path.GetTempFileName();
            return _fileSystem.Path.ChangeExtension(tmp, ext);
        }

        /// <summary>
        /// Handles a conflict where only the local entry exists. It returns false when a remote
        /// entry is present, because that is not this case. It returns null when the user cancels,
        /// and true once the choice is applied: Yes keeps the local file, and No deletes it from
        /// the working directory.
        /// </summary>
        private bool? HandleDeletedLocally(IGitSession session, DiffEntries entries)
        {
            if (entries.Remote != null)
            {
                return false;
            }

            var res = ShowFileDeletedMessage(entries.Local, Resources.ConflictDeletedOnRemote, Resources.ConflictKeepLocal, Resources.ConflictDeleteRemote);
            if (res == null)
            {
                return null;
            }

            // delete locally?
            if (res == false)
            {
                _fileSystem.File.Delete(_fileSystem.Path.Combine(session.WorkingDirectory, entries.Local.Path));
            }

            return true;
        }

        /// <summary>
        /// Mirrors HandleDeletedLocally for a conflict where only the remote entry exists: false
        /// when a local entry is present, null on cancel, true otherwise. Yes writes the remote
        /// content back into the working directory at the remote path; No leaves the file absent.
        /// </summary>
        private async Task<bool?> HandleDeletedRemotely(IGitSession session, DiffEntries entries)
        {
            if (entries.Local != null)
            {
                return false;
            }

            var result = ShowFileDeletedMessage(entries.Remote, Resources.ConflictDeletedLocally, Resources.ConflictKeepRemote, Resources.ConflictDeleteLocal);
            if (result == null)
            {
                return null;
            }

            if (result == true)
            {
                await ExportEntry(session, entries.Remote, _fileSystem.Path.Combine(session.WorkingDirectory, entries.Remote.Path));
            }

            return true;
        }

        /// <summary>
        /// Stages each path involved so the index no longer holds the conflict. If the sides
        /// differ, for example local a.xaml and remote b.xaml, both are staged. A shared path is
        /// staged once, and a null side is skipped. Always returns true so it can run as a session
        /// call with a result.
        /// </summary>
        private bool MarkResolved(IRepository repository, DiffEntries entries)
        {
            var path = entries.Local?.Path;
            var remote = entries.Remote?.Path;

            if (path != null)
            {
                _commandsWrapper.Stage(repository, path);
            }

            if (path != remote && remote != null)
            {
                _commandsWrapper.Stage(repository, remote);
            }

            return true;
        }

        /// <summary>
        /// Reached only when both sides exist. The remote side is exported to a temp file and the
        /// local side is the working copy. conflictIndex and conflictCount fill the title, for
        /// example 2 of 5.
        /// </summary>
        private async Task ShowDiff(IGitSession session, DiffEntries entries, int conflictIndex, int conflictCount)
        {
            var tmpFile = GetTempFileWithSameExtension(entries.Remote.Path);

            try
            {
                var wrapped = await ExportEntry(session, entries.Remote, tmpFile);
                var local = _fileSystem.FileInfo.FromFileName(_fileSystem.Path.Combine(session.WorkingDirectory, entries.Local.Path));

                var diffResult = await _diffService.WholeFileDiff(
                                     string.Format(SourceControl.Shared.LocalizationResources.Resources.SolveConflictsTitle,
                                                   entries.Local.Path, conflictIndex, conflictCount),
                                     new DiffFileInfo(wrapped, strings.Diff_Remote),
                                     new DiffFileInfo(local, strings.Diff_Local));

                // A false diff result raises cancellation, which stops the loop and leads
                // SolveConflicts to abort.
                if (!diffResult)
                {
                    throw new OperationCanceledException();
                }

                // Staging happens only after the diff returns true, so a cancelled diff leaves the
                // conflict in the index.
                await session.ExecuteAsync(r => MarkResolved(r, entries));
            }
            finally
            {
                // Runs whether the diff succeeded, was cancelled or threw, so the temp copy is
                // always removed if it exists.
                if (_fileSystem.File.Exists(tmpFile))
                {
                    _fileSystem.File.Delete(tmpFile);
                }
            }
        }

        /// <summary>
        /// Gives true for Yes and false for No; null covers the remaining Cancel choice, which the
        /// callers treat as cancellation. The entry's path fills the message placeholder.
        /// </summary>
        private bool? ShowFileDeletedMessage(IndexEntryModel entry, string message, string yesButton, string noButton)
        {
            return _messageBoxService.Information(string.Format(message, entry.Path), Resources.GIT)
                                     .WithButtonSet(MessageBoxButton.YesNoCancel, new MessageBoxButtonCaptions
                                     {
                                         Yes = yesButton,
                                         No = noButton
                                     }).Show();
        }

        /// <summary>
        /// entriesFactory decides which conflict side counts as local and which as remote, which
        /// lets merge and rebase share this loop.
        /// </summary>
        private async Task SolveCurrentStep(IGitSession session, Func<ConflictModel, DiffEntries> entriesFactory)
        {
            // Conflicts are copied into a list first, so staging during the loop does not change
            // what is being iterated.
            var conflicts = await session.ExecuteAsync(r => r.Index.Conflicts.Select(ConflictModel.Create).ToList());
            var index = 0;
            var count = conflicts.Count();

            foreach (var current in conflicts)
            {
                // index is 1-based for the title: the first of three conflicts shows as 1 of 3.
                index++;

                var entries = entriesFactory(current);

                // A conflict with neither side has nothing to keep or compare.
                if (entries.Local == null && entries.Remote == null)
                {
                    throw new NotSupportedException();
                }

                bool? result;

                if ((result = HandleDeletedLocally(session, entries)) == null)
                {
                    throw new OperationCanceledException();
                }

                // Runs only when the first handler returned false. Trace: with local only, the
                // first handler asks and returns true. With remote only, the first returns false
                // and the second asks. With both present, both return false and the diff opens.
                if (result != true && (result = await HandleDeletedRemotely(session, entries)) == null)
                {
                    throw new OperationCanceledException();
                }

                // true means a keep or delete choice was applied, so the file only needs staging.
                if (result == true)
                {
                    await session.ExecuteAsync(r => MarkResolved(r,entries));
                }
                else
                {
                    await ShowDiff(session, entries, index, count);
                }
            }
        }

        private async Task SolveMergeConflicts(IGitSession session)
        {
            // In a merge, ours is the checked-out branch and is shown as local, while theirs is
            // the incoming branch.
            await SolveCurrentStep(session, c => new DiffEntries {Local = c.Ours, Remote = c.Theirs});
        }

        private async Task SolveRebaseConflicts(IGitSession session)
        {
            // The signature is requested once and reused for every Continue during this rebase.
            var signature = await _signatureUiService.GetSignatureAsync(session, DateTimeOffset.Now);
            var identity = new Identity (signature.Name, signature.Email);

            // Each Continue replays further commits. While it stops on new conflicts, the next set
            // is resolved; any other status ends the loop.
            do
            {
                // The sides are swapped relative to a merge. During a rebase, Git's ours is the
                // branch being rebased onto and theirs is the commit being replayed, so theirs is
                // shown as local.
                await SolveCurrentStep(session, c => new DiffEntries {Local = c.Theirs, Remote = c.Ours});
            }
            while ((await session.ExecuteAsync(r => _rebaseService.Continue(r, identity))).Status == RebaseStatus.Conflicts);
        }

        /// <summary>
        /// Pairs the two sides of one conflict; a null side means the file does not exist on that
        /// side.
        /// </summary>
        private class DiffEntries
        {
            public IndexEntryModel Local { get; set; }

            public IndexEntryModel Remote { get; set; }
        }
    }
}
