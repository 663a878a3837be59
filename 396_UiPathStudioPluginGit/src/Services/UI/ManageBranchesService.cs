/*
 * Runs the branch-manager dialog for the current Git session and applies what the user chose
 * there. The branches are read from the repository and shown in a view model. On confirmation,
 * renames, deletions and new local branches are written back, then the selected checkout, rebase
 * or merge runs. All repository work goes through the session's Execute/ExecuteAsync callbacks.
 * Checkout, merge and rebase first require that no operation is in progress and that there are no
 * pending changes, and afterwards send source control the set of changed files with
 * OperationType.PostCheckout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.Branches.Models;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Plugin.Git.LocalizationResources;
using UiPath.Studio.Plugin.Git.ViewModels;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;

using IApplicationStateService = UiPath.Studio.Contracts.IApplicationStateService;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class ManageBranchesService : IManageBranchesService
    {
        private readonly IAbortUiService _abortUiService;
        private readonly ICheckoutBranchService _checkoutBranchService;
        private readonly App.Desktop.MVVM.Commands.ICommandFactory _commandFactory;
        private readonly ICommandsWrapper _commandsWrapper;
        private readonly ICompareCommitsService _compareCommitsService;
        private readonly IControlDescriptionFactory _controlDescriptionFactory;
        private readonly IGitDialogService _dialogService;
        private readonly IEnsureNoChangesWizard _ensureNoChangesWizard;
        private readonly IApplicationStateService _applicationStateService;
        private readonly IMergeUiService _mergeUiService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly INotifyOverwriteConflictsService _notifyOverwriteConflictsService;
        private readonly IEnsureActiveBranchWizard _ensureActiveBranchWizard;
        private readonly IRebaseUiService _rebaseUiService;
        private readonly IGitSourceControl _sourceControl;
        /// <summary>
        /// Not readonly because the command is built on first access of ManageBranchesCommand.
        /// </summary>
        private App.Desktop.MVVM.Commands.TaskCommand _manageBranchesCommand;

        private readonly IBusyService _busyService;

        public ManageBranchesService(IGitSourceControl sourceControl,
                                     IGitDialogService dialogService,
                                     ICommandsWrapper commandsWrapper,
                                     IRebaseUiService rebaseUiService,
                                     IMergeUiService mergeUiService,
                                     IAbortUiService abortUiService,
                                     ICheckoutBranchService checkoutBranchService,
                                     ICompareCommitsService compareCommitsService,
                                     IControlDescriptionFactory controlDescriptionFactory,
                                     IMessageBoxService messageBoxService,
                                     App.Desktop.MVVM.Commands.ICommandFactory commandFactory,
                                     IEnsureNoChangesWizard ensureNoChangesWizard,
                                     IApplicationStateService applicationStateService,
                                     INotifyOverwriteConflictsService notifyOverwriteConflictsService,
                                     IEnsureActiveBranchWizard ensureActiveBranchWizard,
                                     IBusyService busyService)
        {
            _sourceControl = sourceControl;
            _dialogService = dialogService;
            _commandsWrapper = commandsWrapper;
            _rebaseUiService = rebaseUiService;
            _mergeUiService = mergeUiService;
            _abortUiService = abortUiService;
            _checkoutBranchService = checkoutBranchService;
            _compareCommitsService = compareCommitsService;
            _controlDescriptionFactory = controlDescriptionFactory;
            _messageBoxService = messageBoxService;
            _commandFactory = commandFactory;
            _ensureNoChangesWizard = ensureNoChangesWizard;
            _applicationStateService = applicationStateService;
            _notifyOverwriteConflictsService = notifyOverwriteConflictsService;
            _ensureActiveBranchWizard = ensureActiveBranchWizard;
            _busyService = busyService;
        }

        public event EventHandler BranchesUpdated;

        /// <summary>
        /// The command is created once and cached. Its can-execute delegate is
        /// CheckInCommandCanExecute.
        /// </summary>
        public App.Desktop.MVVM.Commands.TaskCommand ManageBranchesCommand
            => _manageBranchesCommand ??
               (_manageBranchesCommand = _commandFactory.CreateTaskCommand(async () => await ManageBranchesCommandExecute(), () => CheckInCommandCanExecute()));

        public ActionControlDescription CreateManageBranchesControl() =>
            _controlDescriptionFactory.CreateCommandDescription(LocalizationResources.Resources.ManageBranches, ManageBranchesCommand, null, "ManageBranchesIcon");

        /// <summary>
        /// Returns true only when a session exists and edit operations are allowed. Any exception
        /// is traced and yields false, so a failing check disables the command instead of throwing.
        /// </summary>
        protected bool CheckInCommandCanExecute()
        {
            try
            {
                return _sourceControl.GetCurrentSession() != null && _applicationStateService.AllowEditOperations;
            }
            catch (Exception ex)
            {
                ex.Trace(nameof(CheckInCommandCanExecute));
                return false;
            }
        }

        internal async Task ManageBranchesCommandExecute()
        {
            // With no session the command does nothing.
            IGitSession session = _sourceControl.GetCurrentSession();
            if (session == null)
            {
                return;
            }

            (List<BranchModel> branches, string branchName, bool isHeadDetached, bool isUnborn) =
                await session.ExecuteAsync(r =>
                    (r.Branches.Select(BranchModel.Create).ToList(), r.Head.FriendlyName, r.Info.IsHeadDetached, r.Info.IsHeadUnborn));

            // A repository without any commit has an unborn HEAD, so the branch manager is refused
            // with a warning.
            if (isUnborn)
            {
                _messageBoxService.ShowWarning(LocalizationResources.Resources.ManageBranchesRequiresCommitWarning);
                return;
            }

            // The same branches list is kept so UpdateBranches can compare it with the dialog's
            // edited items.
            var vm = new BranchesManagerViewModel(_commandFactory);
            vm.Init(branches);

            vm.CurrentBranchName = branchName;
            vm.IsHeadDetached = isHeadDetached;

            // Only an explicit true result applies anything. A null dialog result or false or null
            // DialogResult leaves the repository untouched.
            if (_dialogService.ShowBranchesManagerDialog(vm)?.DialogResult == true)
            {
                // Edits are applied before the action, so the selected name refers to the renamed
                // or newly added branch. An OperationCanceledException from either step ends
                // silently and skips BranchesUpdated.
                try
                {
                    await session.ExecuteAsync(r => UpdateBranches(r, branches, vm));

                    await ExecuteSelectedAction(session, vm);

                    BranchesUpdated?.Invoke(this, null);
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// Also called directly from ExecuteSelectedAction. It repeats the in-progress and
        /// pending-changes checks, and stops if either check returns false.
        /// </summary>
        public async Task CheckoutSelectedBranch(IGitSession session, string branchName)
        {
            if (!await _abortUiService.EnsureNoOperationInProgress(session))
            {
                return;
            }
            if (!await _ensureNoChangesWizard.EnsureNoChanges(session))
            {
                return;
            }

            ICheckoutBranchResult result;

            // The busy status covers only the repository work. It is disposed before the
            // notification or the conflict dialog.
            using (_busyService.Begin(string.Format(Resources.CheckoutBranchBusyStatus, branchName)))
            {
                result = await session.ExecuteAsync(r =>
                {
                    // An unknown branch name yields a null result, which makes the method return
                    // without any message.
                    var branch = r.Branches[branchName];

                    if (branch == null)
                    {
                        return null;
                    }

                    // A remote branch is first mapped to a local branch, so the checkout targets a
                    // local branch.
                    if (branch.IsRemote)
                    {
                        branch = EnsureLocalBranch(r, branch);
                    }

                    return _checkoutBranchService.Checkout(r, branch);
                });
            }

            if (result == null)
            {
                return;
            }

            if (result.Success)
            {
                // On success, the affected files are passed as a set so the project can refresh
                // them.
                _sourceControl.NotifyContentUpdated(new ProjectItemsEventArgs(result.AffectedFiles.ToHashSet(), OperationType.PostCheckout));
            }
            else if (result.OverwriteConflicts?.Any() == true)
            {
                // A failed checkout is reported only when it carries overwrite conflicts. Any
                // other failure produces no message here.
                _notifyOverwriteConflictsService.Show(result.OverwriteConflicts, session.WorkingDirectory,
                    LocalizationResources.Resources.CheckoutBranch);
            }
        }

        /// <summary>
        /// For example, remote "origin/feature" with RemoteName "origin" gives prefix "origin/" and
        /// local name "feature". An existing "feature" is reused as is. Otherwise "feature" is
        /// created at the remote tip and set to track the remote's canonical name. A name without
        /// the prefix returns the remote branch itself.
        /// </summary>
        private Branch EnsureLocalBranch(IRepository repository, Branch remoteBranch)
        {
            if (!remoteBranch.IsRemote)
            {
                return remoteBranch;
            }

            var localBranch = remoteBranch;

            var branchName = remoteBranch.FriendlyName;
            var remotePrefix = remoteBranch.RemoteName + "/";

            if (branchName.StartsWith(remotePrefix))
            {
                branchName = branchName.Substring(remotePrefix.Length);
                var existingBranch = repository.Branches.FirstOrDefault(b => b.FriendlyName == branchName);

                if (existingBranch == null)
                {
                    localBranch = repository.Branches.Add(branchName, remoteBranch.Tip);
                    SetTrackedBranchIfNoneSet(repository, localBranch, remoteBranch.CanonicalName);
                }
                else
                {
                    localBranch = existingBranch;
                }
            }

            return localBranch;
        }

        /// <summary>
        /// Does nothing when either check fails, when nothing is selected, or when SelectedAction
        /// is none of Checkout, Rebase or Merge.
        /// </summary>
        internal async Task ExecuteSelectedAction(IGitSession session, BranchesManagerViewModel vm)
        {
            if (!await _abortUiService.EnsureNoOperationInProgress(session))
            {
                return;
            }
            if (!await _ensureNoChangesWizard.EnsureNoChanges(session))
            {
                return;
            }

            var selectedBranch = vm.ItemsManager.SelectedItem?.Name;

            if (selectedBranch == null)
            {
                return;
            }

            if (vm.SelectedAction == ManageBranchAction.Checkout)
            {
                await CheckoutSelectedBranch(session, selectedBranch);
            }
            else if (vm.SelectedAction == ManageBranchAction.Rebase)
            {
                await Rebase(session, selectedBranch);
            }
            else if (vm.SelectedAction == ManageBranchAction.Merge)
            {
                await Merge(session, selectedBranch);
            }
        }

        private Task Merge(IGitSession session, string selectedBranch) =>
            UpdateActiveBranch(session, () => _mergeUiService.Merge(session, selectedBranch));

        private Task Rebase(IGitSession session, string selectedBranch) =>
            UpdateActiveBranch(session, () => _rebaseUiService.Rebase(session, selectedBranch));

        /// <summary>
        /// Merge and rebase both require an active branch. If EnsureHasActiveBranch returns false,
        /// neither the update nor the notification happens.
        /// </summary>
        private async Task UpdateActiveBranch(IGitSession session, Func<Task> update)
        {
            if (!await _ensureActiveBranchWizard.EnsureHasActiveBranch(session))
            {
                return;
            }

            // The HEAD tip is captured before the merge or rebase so the changed files can be
            // computed against it afterwards.
            var baseCommit = session.Execute(r => r.Head.Tip.AsModel());

            await update();
            // The base commit is looked up again by its Id inside this callback. The files changed
            // between it and the new HEAD tip are then reported, using the same PostCheckout type
            // as a checkout.
            var changedItems = await session.ExecuteAsync(r => _compareCommitsService.EnumerateChangedFiles(r, r.Lookup<Commit>(baseCommit.Id), r.Head.Tip).ToList());
            _sourceControl.NotifyContentUpdated(new ProjectItemsEventArgs(changedItems.ToHashSet(), OperationType.PostCheckout));
        }

        /// <summary>
        /// A branch that already has a tracked branch keeps it.
        /// </summary>
        private void SetTrackedBranchIfNoneSet(IRepository repository, Branch localBranch, string remoteBranchName)
        {
            if (localBranch == null)
            {
                throw new ArgumentNullException(nameof(localBranch));
            }

            if (localBranch.TrackedBranch == null)
            {
                repository.Branches.Update(localBranch, u => u.TrackedBranch = remoteBranchName);
            }
        }

        /// <summary>
        /// Applies the dialog's edits in three passes: renames, then deletions, then additions.
        /// Branch names must be unique on both sides, because ToDictionary throws on duplicate
        /// keys. The result is always true.
        /// </summary>
        private bool UpdateBranches(IRepository repository, IReadOnlyCollection<BranchModel> braches, BranchesManagerViewModel vm)
        {
            var viewModelDictionary = vm.ItemsManager.Items.ToDictionary(bvm => bvm.Name);
            var modelDictionary = braches.ToDictionary(b => b.FriendlyName);

            // Items with an OriginalName existed before the dialog. When the name changed, the
            // model dictionary is rekeyed. For example, renaming "dev" to "develop" removes key
            // "dev" and adds "develop", so the next pass does not delete it.
            foreach (var branchViewModel in vm.ItemsManager.Items.Where(t => !string.IsNullOrEmpty(t.OriginalName)))
            {
                if (branchViewModel.Name != branchViewModel.OriginalName)
                {
                    var branch = repository.Branches.Rename(branchViewModel.OriginalName, branchViewModel.Name);
                    modelDictionary.Remove(branchViewModel.OriginalName);
                    modelDictionary[branch.FriendlyName] = BranchModel.Create(branch);
                }
            }

            // Every known branch with no item of the same name is deleted. ToList is needed
            // because modelDictionary is modified inside the loop.
            foreach (var branch in modelDictionary.Values.Where(r => !viewModelDictionary.ContainsKey(r.FriendlyName)).ToList())
            {
                repository.Branches.Remove(branch.FriendlyName);
                modelDictionary.Remove(branch.FriendlyName);
            }

            // Local items not in the model are new branches, created at the current HEAD tip.
            foreach (var branchViewModel in viewModelDictionary.Values.Where(bvm => !bvm.IsRemote && !modelDictionary.ContainsKey(bvm.Name)))
            {
                var newLocalBranch = repository.Branches.Add(branchViewModel.Name, repository.Head.Tip);

                // The new branch's Remote is set only when HEAD reports a remote name.
                if (repository.Head.RemoteName != null)
                {
                    repository.Branches.Update(newLocalBranch, b => b.Remote = repository.Head.RemoteName);
                }
            }

            return true;
        }
    }
}
