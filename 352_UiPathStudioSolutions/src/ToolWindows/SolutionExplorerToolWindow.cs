/*
 * Hosts the solution explorer as a docked panel that cannot be closed. The constructor sets the
 * icon and the panel's starting placement for each layout. It then wraps the explorer view model
 * in a composite tree view model and shows it through SolutionExplorerView. FocusSearchControl
 * later reaches that view through WindowContent to move focus into its search box.
 */
using System.Collections.Generic;
using System.Windows;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Trees;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.Solutions;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Shared.ViewModels;
using UiPath.Studio.Solutions.ViewModels;
using UiPath.Studio.Solutions.Views;

namespace UiPath.Studio.Solutions.ToolWindows {
    public sealed class SolutionExplorerToolWindow : ToolWindowBase {
        public SolutionExplorerToolWindow (SolutionExplorerViewModel viewModel,
            ISolutionService solutionService,
            IResourceIconsService resourceIconsService,
            ICommandFactory commandFactory,
            IServiceResolver serviceResolver,
            IProfile profile) {
            AllowClose = false;
            // If no icon service is supplied, the brush stays null rather than throwing.
            IconBrush = resourceIconsService?.GetBrushFromKey("SolutionsExplorerPanelIcon");

            // The Basic layout starts with the panel docked on the left, while the Minimalist
            // layout starts it minimized on the left.
            SetInitialState(LayoutType.Basic, ToolWindowState.CreateLeft(PanelName.SolutionExplorer));
            SetInitialState(LayoutType.Minimalist, ToolWindowState.CreateLeftMinimized(PanelName.SolutionExplorer));
            var treeViewModel =
                new CompositeGenericTreeViewModel(new List<IGenericTreeViewModel>() { viewModel }, commandFactory);

            WindowContent = new SolutionExplorerView(treeViewModel);
        }

        public override string DisplayName => LocalizationResources.strings.SolutionExplorerToolWindow_DisplayName;

        #region Public method

        public void FocusSearchControl () {
            (WindowContent as SolutionExplorerView)?.SolutionGenericTreeView.FocusSearchControl();
        }

        #endregion
    }
}
