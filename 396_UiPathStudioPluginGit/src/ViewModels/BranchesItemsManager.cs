/*
 * Supplies the branch list editor. New rows start as blank branch view models, and removal is
 * blocked for the current branch and for remote rows.
 */
using System.Windows;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Plugin.Git.ViewModels
{
    public class BranchesItemsManager : ItemsManager<BranchViewModel>
    {
        public BranchesItemsManager(ICommandFactory commandFactory) : base(commandFactory)
        {
        }

        public string CurrentBranchName { get; set; }

        protected override BranchViewModel CreateNewItem()
        {
            return new BranchViewModel();
        }

        /// <summary>
        /// Compares OriginalName, so the current branch stays protected even after it is renamed.
        /// </summary>
        protected override bool RemoveCanExecute()
        {
            return base.RemoveCanExecute() && SelectedItem.OriginalName != CurrentBranchName && !SelectedItem.IsRemote;
        }
    }
}
