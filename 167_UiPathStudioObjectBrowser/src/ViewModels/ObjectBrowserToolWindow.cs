/*
 * Defines the dockable tool window that hosts the object browser view, bound to the main view
 * model. It sets the initial docking state for each layout and adds an experimental marker to the
 * title while a feature flag is on. It also exposes a way to move keyboard focus into the tree's
 * search box.
 */
using System.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using UiPath.Studio.App;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Search;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.MVVM.ViewModel;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;
using UiPath.Studio.ObjectBrowser.Views;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.ViewModels;
using DesktopStrings = UiPath.Studio.App.Desktop.LocalizationResources.strings;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class ObjectBrowserToolWindow : ToolWindowBase
    {
        /// <summary>
        /// Key passed to the experimental-features service. It decides only whether the window
        /// title carries the experimental format.
        /// </summary>
        private const string ObjectBrowserFlag = "EnableObjectBrowser";
        private readonly IExperimentalFeaturesService _experimentalFeaturesService;

        public ObjectBrowserToolWindow(
            IResourceIconsService resourceIconsService,
            IExperimentalFeaturesService experimentalFeaturesService,
            IObjectBrowserMainViewModel viewModel)
        {
            AllowClose = false;
            // If the icon service is null, the null-conditional leaves IconBrush null instead of
            // throwing.
            IconBrush = resourceIconsService?.GetBrushFromKey("ObjectBrowserIcon");

            // Default layout docks the window on the right; the side-by-side layout starts it
            // minimized on the right.
            SetInitialState(LayoutType.Default, ToolWindowState.CreateRight(0));
            SetInitialState(LayoutType.SideBySide, ToolWindowState.CreateRightMinimized());

            WindowContent = new ObjectBrowserMainView {DataContext = viewModel};
            _experimentalFeaturesService = experimentalFeaturesService;
        }

        /// <summary>
        /// Walks the ancestors recursively and compares each whitespace-stripped display name
        /// fuzzily with the search text. The node's own name is never compared. It returns true at
        /// the first ancestor that matches and false once the root, which has no parent, is passed.
        /// </summary>
        private bool ParentMatchesSearchCriteria(ITreeNodeViewModel<INodeModel> node, string searchText,
            SearchOptions searchOptions)
        {
            if (node.Parent == null)
            {
                return false;
            }

            if (node.Parent.DisplayName.StripWhitespaces()
                .IsFuzzyEqual(searchText, out var _, searchOptions, 0.89, 0.8))
            {
                return true;
            }

            return ParentMatchesSearchCriteria(node.Parent, searchText, searchOptions);
        }

        public override string TabToolTip => Resources.ObjectsPanelTabTooltip;

        /// <summary>
        /// With the flag on, the plain panel name is wrapped in the shared experimental format
        /// string.
        /// </summary>
        public override string DisplayName => !_experimentalFeaturesService.IsExperimental(ObjectBrowserFlag)
            ? Resources.ObjectsPanelName
            : string.Format(DesktopStrings.ExperimentalFormat, Resources.ObjectsPanelName);

        /// <summary>
        /// Does nothing unless the content is the main view and its tree exists and is enabled.
        /// Otherwise it focuses the tool window first and then the tree's search control inside it.
        /// </summary>
        public void FocusSearchControl()
        {
            if (WindowContent is ObjectBrowserMainView objectBrowserMainView)
            {
                var tree = objectBrowserMainView.ObjectBrowserTree;
                if (tree is {IsEnabled: true })
                {
                    this.Focus();
                    tree.FocusSearchControl();
                }
            }
        }
    }
}
