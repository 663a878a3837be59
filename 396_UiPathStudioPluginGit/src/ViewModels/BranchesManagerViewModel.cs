/*
 * Drives the branch manager dialog. Init fills the item list from branch models, and the OK
 * command both validates the edited list and records which branch action was picked. Any change to
 * the list or to an item re-evaluates OK, and the tooltip then shows why OK is disabled. Execution
 * repeats the checks and, on failure, selects the offending row instead of passing on to the base
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LibGit2Sharp;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Plugin.Git.Branches.Models;
using UiPath.Studio.Plugin.Git.LocalizationResources;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Plugin.Git.ViewModels
{
    public class BranchesManagerViewModel : DialogViewModelBase
    {
        public BranchesManagerViewModel(ICommandFactory commandFactory) : base(commandFactory)
        {
            ItemsManager = new BranchesItemsManager(commandFactory);
            ItemsManager.OnItemPropertyChanged += ItemsManager_OnItemPropertyChanged;
            ItemsManager.PropertyChanged += ItemsManager_PropertyChanged;
            OkCommandCaption = Resources.Save;
            OkCommandTooltip = Resources.SaveTooltip;
            Title = Resources.ManageBranches;
        }

        public string CurrentBranchInfo => string.Format(Resources.CurrentBranch, CurrentBranchName);

        /// <summary>
        /// Stored on the items manager, so its removal check and this view model share one value.
        /// </summary>
        public string CurrentBranchName
        {
            get => ItemsManager.CurrentBranchName;
            set => ItemsManager.CurrentBranchName = value;
        }

        public bool IsHeadDetached { get; set; }

        public BranchesItemsManager ItemsManager { get; }

        public ManageBranchAction? SelectedAction { get; set; }

        public void Init(IReadOnlyCollection<BranchModel> branches)
        {
            // Name and OriginalName both start from the friendly name. A branch without a tip
            // commit leaves CommitMessage and Date null and Author empty.
            ItemsManager.Init(branches, (branch, vm) =>
            {
                vm.Name = branch.FriendlyName;
                vm.OriginalName = branch.FriendlyName;
                vm.CanonicalName = branch.CanonicalName;
                vm.IsRemote = branch.IsRemote;
                vm.CommitMessage = branch.Tip?.MessageShort;
                vm.Author = branch.Tip?.Author?.Name ?? string.Empty;
                vm.Date = branch.Tip?.Author?.When.DateTime;
            });
        }

        protected override bool OkCommand_CanExecute(object parameter)
        {
            // The parameter carries the chosen action. Any other value leaves SelectedAction null
            // and skips the action checks.
            SelectedAction = parameter as ManageBranchAction?;

            if (SelectedAction != null)
            {
                // Refuses any action aimed at the checked-out branch.
                if (ItemsManager.SelectedItem?.OriginalName == CurrentBranchName)
                {
                    return false;
                }

                // With a detached HEAD only checkout is permitted.
                if (IsHeadDetached && SelectedAction != ManageBranchAction.Checkout)
                {
                    return false;
                }
            }

            // Cleared first so an old reason does not linger once the list becomes valid.
            OkCommandTooltip = null;
            var (item, error) = ItemsManager.GetFirstError();

            if (item != null || error != null)
            {
                OkCommandTooltip = error;
                return false;
            }

            // Two local rows with the same Name block saving, even when each name is valid on its
            // own. Remote rows are ignored here.
            if (GetSameNameError() != null)
            {
                OkCommandTooltip = Resources.BranchSameNameError;
                return false;
            }

            // Even while the command stays enabled, the tooltip may show the editor row's own
            // error.
            OkCommandTooltip = ItemsManager.EditorItem?.Error;
            return true;
        }

        protected override void OkCommand_Execute(object parameter)
        {
            // The checks repeat here because the list may have changed since CanExecute last ran.
            // The first invalid row is selected so it becomes visible.
            var (item, error) = ItemsManager.GetFirstError();

            if (item != null || error != null)
            {
                ItemsManager.SelectedItem = item;
                return;
            }

            var sameNameGroup = GetSameNameError();
            
            if (sameNameGroup != null)
            {
                // Picks the last row of the duplicate group; with rows a, b, a it selects the
                // second a.
                ItemsManager.SelectedItem = sameNameGroup.Last();
                return;
            }

            // Taken from the executing parameter, so callers read the action actually invoked.
            SelectedAction = parameter as ManageBranchAction?;

            base.OkCommand_Execute(parameter);
        }

        /// <summary>
        /// Returns the first group of local rows that share a Name, or null when all local names
        /// are distinct.
        /// </summary>
        private IGrouping<string, BranchViewModel> GetSameNameError()
        {
            return ItemsManager.Items
                .Where(r => !r.IsRemote)
                .GroupBy(r => r.Name)
                .Where(g => g.Count() > 1)
                .FirstOrDefault();
        }

        private void ItemsManager_OnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OkCommand.RaiseCanExecuteChanged();
        }

        private void ItemsManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OkCommand.RaiseCanExecuteChanged();
        }
    }
}
