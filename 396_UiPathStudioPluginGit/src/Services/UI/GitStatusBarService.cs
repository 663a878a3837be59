/*
 * Builds the Git status bar by taking the shared source-control items from the base service and
 * adding two Git-specific view models, one for unpushed commits and one for branches. Both view
 * models are created once in the constructor from their factories, and every call reuses them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Plugin.Git.ViewModels.StatusBarItems;
using UiPath.Studio.SourceControl.Shared.Services.UI;
using UiPath.Studio.SourceControl.Shared.ViewModels.StatusBarItems;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class GitStatusBarService : SourceControlStatusBarService<IGitSourceControl>, IGitStatusBarService
    {
        private readonly GitBranchesItemViewModel _branchesItemViewModel;
        private readonly GitUnpushedCommitsViewModel _unpushedCommitsViewModel;

        private const string GitBranchesButtonString = "GitBranchesPopupButton";
        private const string GitUnpushedCommitsButtonString = "GitUnpushedCommitsButton";

        public GitStatusBarService(IGitSourceControl sourceControlProvider,
            Func<SourceControlWorkingDirectoryViewModel<IGitSourceControl>> workingDirectoryStatusBarButton,
            Func<SourceControlChangesNumberViewModel<IGitSourceControl>> changesNumberStatusBarButton,
            Func<GitUnpushedCommitsViewModel> unpushedCommitsViewModel,
            Func<GitBranchesItemViewModel> branchesItemViewModel) :
            base(sourceControlProvider, workingDirectoryStatusBarButton, changesNumberStatusBarButton)
        {
            _branchesItemViewModel = branchesItemViewModel();
            _unpushedCommitsViewModel = unpushedCommitsViewModel();
        }

        public override IEnumerable<(IStatusBarItemViewModel viewModel, string priority)> GetStatusBarItemViewModels()
        {
            var viewModels = base.GetStatusBarItemViewModels()?.ToList();
            // Inserting at index 0 puts the unpushed-commits item ahead of the base items, and the
            // branches item is appended last. Each item is paired with its constant string as the
            // priority value.
            viewModels.Insert(0, (_unpushedCommitsViewModel, GitUnpushedCommitsButtonString));
            viewModels.Add((_branchesItemViewModel, GitBranchesButtonString));

            return viewModels;
        }
    }
}
