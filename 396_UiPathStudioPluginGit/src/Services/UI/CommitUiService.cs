/*
 * Implements the Git commit command. CommitCommandExecuteAsync takes the current session and first
 * runs EnsureCanCommit: it requests a signature, then either resolves conflicts during a merge or
 * checks that no operation is in progress and a branch is active. CommitAsync gathers tracked
 * changes plus unversioned files and shows the commit dialog, prefilled with the last commit
 * message. ExecuteCommit then commits the related changes inside a busy scope, notifies listeners
 * of the affected items and optionally pushes. HandleCommitResult turns empty or cancelled
 * outcomes into exceptions or an information message, depending on flags in the command arguments.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.Extensions;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Plugin.Git.LocalizationResources;
using UiPath.Studio.Plugin.Git.Services.Core;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Services.Core;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
	public class CommitUiService : ICommitUiService
    {
        /// <summary>
        /// Created lazily by CommitCommand and cached, so every access returns the same command
        /// instance.
        /// </summary>
        protected TaskCommand<ICheckInCommandArgs> _checkInCommand;
        private readonly IAbortUiService _abortUiService;
        private readonly IBusyService _busyService;
        private readonly ICommandFactory _commandFactory;
        private readonly ICommitService _commitService;
        private readonly IConflictsUiService _conflictsUiService;
        private readonly IControlDescriptionFactory _controlDescriptionFactory;
        private readonly IGitDialogService _dialogService;
        private readonly IEnsureActiveBranchWizard _ensureActiveBranchWizard;
        private readonly IMergeService _mergeService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IPushUiService _pushUiService;
        private readonly IRelatedChangesService _relatedChangesService;
        private readonly ISignatureUiService _signatureUiService;
        private readonly IGitSourceControl _sourceControl;
        private readonly IUnversionedFilesService _unversionedFilesService;

        public CommitUiService(
            IGitSourceControl sourceControl,
            ICommitService commitService,
            IMergeService mergeService,
            IAbortUiService abortUiService,
            IGitDialogService dialogService,
            IBusyService busyService,
            ICommandFactory commandFactory,
            IEnsureActiveBranchWizard ensureActiveBranchWizard,
            IRelatedChangesService relatedChangesService,
            IUnversionedFilesService unversionedFilesService,
            IControlDescriptionFactory controlDescriptionFactory,
            IOutputLoggerService outputLoggerService,
            ISignatureUiService signatureUiService,
            IPushUiService pushUiService,
            IMessageBoxService messageBoxService,
            IConflictsUiService conflictsUiService)
        {
            _sourceControl = sourceControl;
            _commitService = commitService;
            _mergeService = mergeService;
            _abortUiService = abortUiService;
            _dialogService = dialogService;
            _busyService = busyService;
            _commandFactory = commandFactory;
            _ensureActiveBranchWizard = ensureActiveBranchWizard;
            _relatedChangesService = relatedChangesService;
            _unversionedFilesService = unversionedFilesService;
            _controlDescriptionFactory = controlDescriptionFactory;
            _signatureUiService = signatureUiService;
            _pushUiService = pushUiService;
            _messageBoxService = messageBoxService;
            _conflictsUiService = conflictsUiService;
        }

        /// <summary>
        /// The command is built on first access; its execution runs CommitCommandExecuteAsync and
        /// its availability comes from CommitCommandCanExecute.
        /// </summary>
        public IAsyncCommand<ICheckInCommandArgs> CommitCommand =>
            _checkInCommand ??
            (_checkInCommand =
                _commandFactory.CreateTaskCommand<ICheckInCommandArgs>(
                    async param => await CommitCommandExecuteAsync(param),
                    param => CommitCommandCanExecute(param)));

        public async Task<IUiCommitCoreResult> CommitAsync(
            IGitSession session,
            ICheckInCommandArgs checkInArgs = null)
        {
            UiCommitCoreResult operationResult = new UiCommitCoreResult();

            var isInMerge = await session.ExecuteAsync(r => _mergeService.IsInMerge(r));
            var allChanges = (await GetAllChanges()).ToArray();

            // A merge can need a commit even when no file changed, so the early return happens
            // only when there are no changes and no merge is in progress.
            if (allChanges.Length == 0 && !isInMerge)
            {
                operationResult.NothingToCommit = true;
                return operationResult;
            }

            CommitDialogArgs args = new CommitDialogArgs
            {
                PreviousCommitMessage = await session.ExecuteAsync(r => GetLastCommitMessage(r)),
                IsInMerge = isInMerge,
                Changes = allChanges,
                Title = checkInArgs?.Title
            };

            var dialogResult = _dialogService.ShowCommitDialog(args);
            // The dialog result is recorded even on cancel, so callers can tell cancel from
            // commit; it stays null when the dialog returns nothing.
            operationResult.DialogResult = dialogResult?.DialogResult;
            if (dialogResult != null && dialogResult.DialogResult == true)
            {
                // isInMerge is passed as force, so a merge can be committed even when the
                // selection yields no related changes.
                await ExecuteCommit(session, allChanges, dialogResult, isInMerge);
            }

            return operationResult;
        }

        /// <summary>
        /// The command is enabled only while a current session exists; any exception raised while
        /// fetching the session is traced and treated as disabled.
        /// </summary>
        public bool CommitCommandCanExecute(ICheckInCommandArgs args)
        {
            try
            {
                return _sourceControl.GetCurrentSession() != null;
            }
            catch (Exception ex)
            {
                UiPath.Shared.ExceptionMethods.Trace(ex, nameof(CommitCommandCanExecute));
            }

            return false;
        }

        public async Task CommitCommandExecuteAsync(ICheckInCommandArgs commandArgs)
        {
            // The catch filter swallows cancellation unless ThrowOnCancel is true, in which case
            // OperationCanceledException from any step, including HandleCommitResult, reaches the
            // caller.
            try
            {
                var session = _sourceControl.GetCurrentSession();
                var canCommit = await EnsureCanCommit(session);

                if (!canCommit)
                {
                    // With null arguments ThrowOnCancel counts as false, so a refused precondition
                    // simply returns.
                    if (commandArgs?.ThrowOnCancel ?? false)
                    {
                        throw new OperationCanceledException();
                    }

                    return;
                }

                var result = await CommitAsync(session, commandArgs);
                HandleCommitResult(commandArgs, result, canCommit);
            }
            catch (OperationCanceledException) when (commandArgs?.ThrowOnCancel != true)
            {
            }
        }

        public ActionControlDescription CreateCommitControl(ICheckInCommandArgs args)
        {
            return _controlDescriptionFactory.CreateCommandDescription(
                Resources.Commit, CommitCommand, args, "CheckInIcon");
        }

        protected async Task ExecuteCommit(IGitSession session, IChange[] allChanges, ICommitArgs commitArgs,
            bool force = false)
        {
            // The commit uses the set computed by the related-changes service from all changes and
            // the dialog selection, not the raw selection.
            IEnumerable<IChange> relatedChanges =
                _relatedChangesService.WithRelatedChanges(allChanges, commitArgs.SelectedChanges);
            // An empty set ends the method without committing or pushing, unless force is set.
            if (!force && !relatedChanges.Any())
            {
                return;
            }

            using (_busyService.Begin(Resources.CommitBusyMessage))
            {
                var commitResult =
                    await _commitService.CommitAsync(session, relatedChanges.ToList().AsReadOnly(),
                        commitArgs);
                // A null commit result skips the content-updated notification.
                if (commitResult != null)
                {
                    _sourceControl.NotifyContentUpdated(new ProjectItemsEventArgs(
                        commitResult.AffectedItems.ToHashSet(), OperationType.Commit));
                }
            }

            // The push starts only after the busy scope has been disposed.
            if (commitArgs.PushChanges)
            {
                await _pushUiService.PushAsync(session);
            }
        }

        private async Task<bool> EnsureCanCommit(IGitSession session)
        {
            var isInMerge = await session.ExecuteAsync(r => _mergeService.IsInMerge(r));
            bool ok = false;
            try
            {
                // The signature itself is not used here; if this call throws
                // OperationCanceledException, ok stays false.
                await _signatureUiService.GetSignatureAsync(session, DateTimeOffset.Now);

                if (isInMerge)
                {
                    await _conflictsUiService.SolveConflicts(session);
                    ok = true;
                }
                else
                {
                    // The && short-circuits, so the active-branch wizard runs only when no other
                    // operation is in progress.
                    ok = await _abortUiService.EnsureNoOperationInProgress(session) &&
                         await _ensureActiveBranchWizard.EnsureHasActiveBranch(session);
                }
            }
            catch (OperationCanceledException)
            {
            }

            // Any cancellation above becomes false, while other exceptions propagate to the
            // caller.
            return ok;
        }

        private async Task<IChange[]> GetAllChanges()
        {
            // Item status for the working folder is refreshed before the changes are read.
            await _sourceControl.GetItemStatusAsync(_sourceControl.WorkingFolder, true);

            var changes = (await _sourceControl.GetChangesAsync()).ToArray();
            var unversionedFiles = await _unversionedFilesService.GetUnversionedFiles(null);

            // Deduplicates by path. Concat puts tracked changes first and OrderBy is stable, so
            // for a path that is both modified and listed as unversioned, for example a.xaml, the
            // tracked change is kept. The result is sorted by path.
            return changes.Concat(unversionedFiles.Select(f => new UnversionedFileChange(f.FullName)))
                .OrderBy(c => c.LocalItemPath)
                .GroupBy(c => c.LocalItemPath)
                .Select(g => g.First())
                .ToArray();
        }

        private string GetLastCommitMessage(IRepository repository)
        {
            return repository.Head?.Tip?.Message;
        }

        private void HandleCommitResult(
            ICheckInCommandArgs commandArgs,
            IUiCommitCoreResult result,
            bool canCommit)
        {
            // The no-changes check comes first. Because a nothing-to-commit result leaves
            // DialogResult null, a caller with ThrowOnCancel set but ThrowOnNoChanges unset
            // receives OperationCanceledException when there is nothing to commit.
            if (result.NothingToCommit && commandArgs?.ThrowOnNoChanges == true)
            {
                throw new NoChangesException();
            }

            if (result.DialogResult != true && commandArgs?.ThrowOnCancel == true)
            {
                throw new OperationCanceledException();
            }

            // The information message is shown unless the caller suppresses it; when called from
            // CommitCommandExecuteAsync, canCommit is true here.
            if (result.NothingToCommit && canCommit)
            {
                if (commandArgs?.SurpressFeedbackOnNoChanges != true)
                {
                    _messageBoxService.ShowInformation(
                        UiPath.Studio.SourceControl.Shared.LocalizationResources.Resources.ProjectHasNoChanges);
                }
            }
        }
    }
}
