/*
 * Runs the interactive push of the current branch, exposed as a Studio command and control.
 * PushAsync first checks that no operation is in progress, that a branch is active, that there are
 * commits to push and that a tracking reference exists. It then resolves the tracked remote and
 * pushes inside a retry loop. When the push is rejected as non-fast-forward, the user can
 * force-push or pull with rebase and retry. Git errors are shown with an offer to manage remotes,
 * and a successful push is logged and raises PushExecuted.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Plugin.Git.Branches.Models;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Plugin.Git.LocalizationResources;
using UiPath.Studio.SourceControl.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class PushUiService : IPushUiService
    {
        private readonly IAbortUiService _abortUiService;
        private readonly IBusyService _busyService;
        private readonly UiPath.Studio.App.Desktop.MVVM.Commands.ICommandFactory _commandFactory;
        private readonly IControlDescriptionFactory _controlDescriptionFactory;
        private readonly IEnsureActiveBranchWizard _ensureActiveBranchWizard;
        private readonly IManageRemotesService _manageRemotesService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IOutputLoggerService _outputLoggerService;
        private readonly IPullUiService _pullUiService;
        private readonly IPushService _pushService;
        private readonly IRebaseService _rebaseService;
        private readonly IGitSourceControl _sourceControl;
        private readonly IEnsureTrackingReferenceWizard _trackingReferenceWizard;

        public PushUiService(
            IGitSourceControl sourceControl,
            IPushService pushService,
            IPullUiService pullUiService,
            IAbortUiService abortUiService,
            IRebaseService rebaseService,
            UiPath.Studio.App.Desktop.MVVM.Commands.ICommandFactory commandFactory,
            IControlDescriptionFactory controlDescriptionFactory,
            IManageRemotesService manageRemotesService,
            IEnsureTrackingReferenceWizard trackingReferenceWizard,
            IEnsureActiveBranchWizard ensureActiveBranchWizard,
            IMessageBoxService messageBoxService,
            IBusyService busyService,
            IOutputLoggerService outputLoggerService)
        {
            _sourceControl = sourceControl;
            _pushService = pushService;
            _pullUiService = pullUiService;
            _abortUiService = abortUiService;
            _rebaseService = rebaseService;
            _commandFactory = commandFactory;
            _controlDescriptionFactory = controlDescriptionFactory;
            _manageRemotesService = manageRemotesService;
            _trackingReferenceWizard = trackingReferenceWizard;
            _ensureActiveBranchWizard = ensureActiveBranchWizard;
            _messageBoxService = messageBoxService;
            _busyService = busyService;
            _outputLoggerService = outputLoggerService;
            // The command is enabled only while source control is initialized, through
            // PushCommandCanExecute.
            PushCommand = _commandFactory.CreateTaskCommand(PushCommandExecuteAsync, PushCommandCanExecute);
        }

        public UiPath.Studio.App.Desktop.MVVM.Commands.TaskCommand PushCommand { get; }

        public ActionControlDescription CreatePushControl() =>
            _controlDescriptionFactory.CreateCommandDescription(
                Resources.PushCommandLabel,
                PushCommand,
                null,
                "PushChangesIcon");

        public async Task PushAsync(IGitSession session)
        {
            if (!await _abortUiService.EnsureNoOperationInProgress(session)) return;
            if (!await _ensureActiveBranchWizard.EnsureHasActiveBranch(session)) return;
            // There is nothing to push when HEAD has no commit or its SHA matches the tracked tip.
            // A branch with no tracked branch compares its SHA against null, so it continues to
            // the tracking-reference wizard.
            if (await session.ExecuteAsync(r => r.Head?.Tip == null || IsAtSameCommitAsTrackedBranch(r)))
            {
                _messageBoxService.ShowInformation(Resources.PushNoCommits, Resources.Push);
                return;
            }

            if (!await _trackingReferenceWizard.EnsureTrackingReference(session)) return;
            // The remote is the one named by HEAD's remote name, which the tracking wizard has
            // just ensured; if none matches, an InvalidOperationException is thrown.
            var remote = await session.ExecuteAsync(repository =>
            {
                var nativeRemote =
                    repository.Network.Remotes.FirstOrDefault(r => r.Name == repository.Head.RemoteName);
                return nativeRemote?.AsModel();
            });
            if (remote == null) throw new InvalidOperationException();
            PushResult? result = null;
            // This is set only by the user's force-push choice and takes effect on the next pass
            // of the loop.
            var forcePush = false;
            // Each pass pushes once. The loop repeats after a successful pull-rebase or a chosen
            // force push, and exits on success, error or cancel.
            while (true)
            {
                try
                {
                    // The busy indicator covers only the push itself and is released before any
                    // dialog appears.
                    using (_busyService.Begin(string.Format(Resources.PushBusyMessage)))
                    {
                        result = await session.ExecuteAsync(r => PushInternal(r, remote, forcePush));
                    }
                }
                catch (BareRepositoryException innerException)
                {
                    await ShowRemotesError(session, Resources.PushLocalNonBareError, innerException);
                    return;
                }
                catch (LibGit2SharpException innerException)
                {
                    await ShowRemotesError(session, Resources.PushFailed, innerException);
                    return;
                }

                if (result == PushResult.FastForwardNotPossible)
                {
                    // Yes means force push, No means pull with rebase, and Cancel (null) leaves
                    // without pushing.
                    var userOption = HandleFastForwardNotPossible();
                    if (userOption == HandleFailedPushResult.TryRebase)
                    {
                        // A successful pull retries a plain push; a failed or cancelled pull ends
                        // the operation.
                        if (await _pullUiService.PullAsync(session)) continue;

                        return;
                    }

                    if (userOption == HandleFailedPushResult.ForcePush) forcePush = true;
                    else return;
                }
                else
                {
                    // This branch is reached when PushInternal returned null, that is, the push
                    // went through or HEAD was missing. The tracked branch is read again to name
                    // it in the log.
                    var (name, tip) =
                        await session.ExecuteAsync(r => (r.Head.TrackedBranch.FriendlyName, r.Head.TrackedBranch.Tip));
                    // With a null tip, nothing is logged and PushExecuted is not raised.
                    if (tip != null)
                    {
                        Log(string.Format(Resources.PushSuccessful, name));
                        PushExecuted?.Invoke(this, null);
                    }

                    return;
                }
            }
        }

        public bool PushCommandCanExecute() => _sourceControl.IsInitialized();

        /// <summary>
        /// This is the entry point of PushCommand. Without a current session it does nothing, and a
        /// user cancellation anywhere in the flow is swallowed.
        /// </summary>
        public async Task PushCommandExecuteAsync()
        {
            try
            {
                var session = _sourceControl.GetCurrentSession();
                if (session == null) return;
                await PushAsync(session);
            }
            catch (UserCancelledException)
            {
            }
        }

        public event EventHandler PushExecuted;

        /// <summary>
        /// Maps the three-button dialog: Show returns true for Yes (captioned Force Push), false
        /// for No (Pull Rebase) and null for Cancel.
        /// </summary>
        private HandleFailedPushResult? HandleFastForwardNotPossible() => _messageBoxService
            .Information(Resources.BranchOutOfDate, Resources.GIT)
            .WithButtonSet(System.Windows.MessageBoxButton.YesNoCancel,
                new UiPath.Studio.Contracts.Desktop.MessageBoxButtonCaptions
                {
                    Yes = Resources.ForcePush,
                    No = Resources.PullRebase
                }).Show() switch
            {
                true => HandleFailedPushResult.ForcePush,
                false => HandleFailedPushResult.TryRebase,
                _ => default(HandleFailedPushResult?)
            };

        /// <summary>
        /// The comparison propagates nulls, and two nulls count as equal, so a missing HEAD also
        /// reads as up to date.
        /// </summary>
        private static bool IsAtSameCommitAsTrackedBranch(IRepository r) =>
            r.Head?.Tip?.Sha == r.Head?.TrackedBranch?.Tip?.Sha;

        private void Log(string message)
        {
            _outputLoggerService.Log(new LogEventArgs(DateTime.Now, message, UiPath.Models.LogLevel.Info));
        }

        /// <summary>
        /// Returns null when the push succeeds or HEAD is missing, and FastForwardNotPossible when
        /// the remote rejects a non-fast-forward push. Other exceptions propagate to PushAsync.
        /// </summary>
        private PushResult? PushInternal(IRepository repository, RemoteModel remote, bool forcePush)
        {
            PushResult? result = null;
            if (repository.Head == null) return result;
            try
            {
                _pushService.Push(repository, remote, forcePush);
            }
            catch (NonFastForwardException)
            {
                result = PushResult.FastForwardNotPossible;
            }

            return result;
        }

        /// <summary>
        /// The OK button is relabelled Manage Remotes; pressing it opens remote management, and any
        /// other choice just closes the error.
        /// </summary>
        private async Task ShowRemotesError(IGitSession session, string message, Exception innerException)
        {
            if (_messageBoxService
                    .Error(message)
                    .WithButtonSet(System.Windows.MessageBoxButton.OKCancel,
                        new UiPath.Studio.Contracts.Desktop.MessageBoxButtonCaptions
                        {
                            Ok = Resources.ManageRemotes
                        }).WithException(innerException).Show() == true)
                await _manageRemotesService.ManageRemoteAsync(session);
        }

        private enum HandleFailedPushResult
        {
            TryRebase,
            ForcePush
        }

        private enum PushResult
        {
            OK,
            FastForwardNotPossible
        }
    }
}
