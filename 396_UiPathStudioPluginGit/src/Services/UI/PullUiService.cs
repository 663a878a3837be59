namespace UiPath.Studio.Plugin.Git.Services.UI
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using LibGit2Sharp;
    using LogLevel = UiPath.Models.LogLevel;

    using UiPath.Models;
    using UiPath.Shared;
    using UiPath.Studio.App.Desktop.MVVM.Commands;
    using UiPath.Studio.Contracts;
    using UiPath.Studio.Contracts.Desktop;
    using UiPath.Studio.Contracts.Logs;
    using UiPath.Studio.Plugin.Git.Branches.Models;
    using UiPath.Studio.Plugin.Git.Extensions;
    using UiPath.Studio.Plugin.Git.Interfaces.Core;
    using UiPath.Studio.Plugin.Git.Interfaces.UI;
    using UiPath.Studio.SourceControl.Contracts.Interfaces;
    using UiPath.Studio.SourceControl.Shared.Extensions;
    using UiPath.Studio.SourceControl.Shared.Interfaces;

    using LocalizationResources = UiPath.Studio.Plugin.Git.LocalizationResources.Resources;
    using SCLocalizationResources = UiPath.Studio.SourceControl.Shared.LocalizationResources.Resources;

    public class PullUiService : IPullUiService
    {
        private readonly IAbortUiService _abortUiService;

        private readonly IApplicationStateService _applicationStateService;

        private readonly IBusyService _busyService;

        private readonly ICommandFactory _commandFactory;

        private readonly ICompareCommitsService _compareCommitsService;

        private readonly IConflictsUiService _conflictsUiService;

        private readonly IControlDescriptionFactory _controlDescriptionFactory;

        private readonly IMessageBoxService _messageBoxService;

        private readonly ISignatureUiService _signatureUiService;

        private readonly IOutputLoggerService _outputLoggerService;

        private readonly IPullService _pullService;

        private readonly IRebaseUiService _rebaseUiService;

        private readonly IGitSourceControl _sourceControl;

        private readonly IEnsureTrackingReferenceWizard _trackingReferenceWizard;

        private readonly IEnsureNoChangesWizard _ensureNoChangesWizard;

        private readonly IEnsureActiveBranchWizard _ensureActiveBranchWizard;

        private TaskCommand _pullCommand;

        public PullUiService(
            IGitSourceControl sourceControl,
            IPullService pullService,
            IRebaseUiService rebaseUiService,
            IConflictsUiService conflictsUiService,
            IAbortUiService abortUiService,
            IControlDescriptionFactory controlDescriptionFactory,
            ICommandFactory commandFactory,
            IBusyService busyService,
            IApplicationStateService applicationStateService,
            IOutputLoggerService outputLoggerService,
            IEnsureTrackingReferenceWizard trackingReferenceWizard,
            IEnsureNoChangesWizard ensureNoChangesWizard,
            IEnsureActiveBranchWizard ensureActiveBranchWizard,
            ICompareCommitsService compareCommitsService,
            IMessageBoxService messageBoxService,
            ISignatureUiService signatureUiService)
        {
            _sourceControl = sourceControl;
            _pullService = pullService;
            _rebaseUiService = rebaseUiService;
            _conflictsUiService = conflictsUiService;
            _abortUiService = abortUiService;
            _controlDescriptionFactory = controlDescriptionFactory;
            _commandFactory = commandFactory;
            _busyService = busyService;
            _applicationStateService = applicationStateService;
            _outputLoggerService = outputLoggerService;
            _trackingReferenceWizard = trackingReferenceWizard;
            _ensureNoChangesWizard = ensureNoChangesWizard;
            _ensureActiveBranchWizard = ensureActiveBranchWizard;
            _compareCommitsService = compareCommitsService;
            _messageBoxService = messageBoxService;
            _signatureUiService = signatureUiService;
        }

        public TaskCommand PullCommand
        {
            get
            {
                return _pullCommand ?? (_pullCommand = _commandFactory.CreateTaskCommand(
                           async () => { await PullCommandExecute(); },
                           () => PullCommandCanExecute()));
            }
        }

        public ActionControlDescription CreatePullControl()
        {
            return _controlDescriptionFactory.CreateCommandDescription(LocalizationResources.PullRebase, PullCommand, null, "GetLatestChangesIcon");
        }

        public async Task<bool> PullAsync(IGitSession session)
        {
            if (!await _abortUiService.EnsureNoOperationInProgress(session))
            {
                return false;
            }

            if (!await _ensureActiveBranchWizard.EnsureHasActiveBranch(session))
            {
                return false;
            }

            if (!await _trackingReferenceWizard.EnsureTrackingReference(session))
            {
                return false;
            }

            if (!await _ensureNoChangesWizard.EnsureNoChanges(session))
            {
                return false;
            }

            try
            {
                await _signatureUiService.GetSignatureAsync(session, System.DateTimeOffset.Now);
            }
            catch (OperationCanceledException)
            {
                return false;
            }

            var (referenceCommit, trackedBranchName) = await session.ExecuteAsync(r => (r.Head.Tip.AsModel(), r.Head.TrackedBranch.FriendlyName));
            IPullResult result = null;
            using (_busyService.Begin(string.Format(SCLocalizationResources.RetrievingBusyMessage, session.WorkingDirectory)))
            {
                result = await session.ExecuteAsync(r => _pullService.Pull(r));
            }

            if (result != null && result.RemoteBranchNotFound)
            {
                _outputLoggerService.Log(new LogEventArgs(DateTime.Now, string.Format(LocalizationResources.RemoteBranchDoesNotExist, trackedBranchName), LogLevel.Warning));
                return false;
            }

            var isAutoMergeSuccessfulOrNotNeeded =
                await _rebaseUiService.HandleRebaseResult(session, result?.RebaseResult);

            if (isAutoMergeSuccessfulOrNotNeeded ?? true)
            {
                var changedFiles = await session.ExecuteAsync(
                    r => _compareCommitsService.EnumerateChangedFiles(
                        r, r.Lookup<LibGit2Sharp.Commit>(referenceCommit.Id), r.Head.Tip).ToList());

                _sourceControl.NotifyContentUpdated(new Studio.SourceControl.Contracts.Interfaces.ProjectItemsEventArgs(changedFiles.ToHashSet(), OperationType.Get));

                _outputLoggerService.Log(new LogEventArgs(DateTime.Now, string.Format(SCLocalizationResources.GetLatestChangesSuccess, session.WorkingDirectory), LogLevel.Info));
            }

            return true;
        }

        protected bool PullCommandCanExecute()
        {
            try
            {
                return _applicationStateService.AllowEditOperations
                    && !_sourceControl.IsBusy
                    && _sourceControl.IsInitialized();
            }
            catch (Exception e)
            {
                e.Trace("PullCommandCanExecute");
            }

            return false;
        }

        internal async Task PullCommandExecute()
        {
            try
            {
#if DEBUG
                await Task.Delay(100);
#endif
                var session = _sourceControl.GetCurrentSession();
                if (session == null)
                {
                    return;
                }

                await PullAsync(session);
            }
            catch (OperationCanceledException)
            {
                // Do nothing.
            }
        }
    }
}
