/*
 * View model for one activity leaf in the toolbox tree, supplying its context menu, tooltip and
 * icon. Favorites commands go through the favorites service and refresh the node afterwards; help
 * goes through the documentation links service. An activity whose Type is null is treated as
 * discovered rather than loaded and gets only the help entry. The icon is the model's embedded
 * image or else a default that is replaced by an image downloaded from the model's SVG URL once it
 * arrives.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.FindReferences.Interfaces;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Wizards.ActivityTestBench.Services.Interfaces;
using UiPath.Studio.App.Desktop.Utilities.Drawing;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    internal sealed class ActivityViewModel : TreeNodeViewModel<ToolboxItemModel>
    {
        private readonly ContextMenuItemViewModel _addToFavoritesMenu;

        private readonly ContextMenuItemViewModel _removeFromFavoritesMenu;

        private readonly ContextMenuItemViewModel _helpMenu;

        private readonly IFavoriteActivitiesService _favoritesService;

        private readonly IDocumentationLinksService _documentationLinksService;

        private readonly IFindActivityReferencesUiService _findActivityReferencesUiService;

        private readonly ITestBenchWizardUiService _activityTestBenchWizard;

        public ActivityViewModel(ITreeNodeViewModel<ToolboxItemModel> parent, ActivityModel model, IFavoriteActivitiesService favoritesService, IDocumentationLinksService documentationLinksService, IFindActivityReferencesUiService findActivityReferencesUiService, Func<ITestBenchWizardUiService> activityTestBenchWizardFactory, IResourceIconsService resourceIconsService = null) : base(parent, model, null, resourceIconsService)
        {
            _favoritesService = favoritesService;
            _documentationLinksService = documentationLinksService;
            _findActivityReferencesUiService = findActivityReferencesUiService;

            // Menu items are built once per node and reused whenever the menu is filled; whether
            // they are enabled comes from the command predicates, while IsVisible stays true.
            _addToFavoritesMenu = new ContextMenuItemViewModel
            {
                IsVisible = true,
                Header = strings.ActivitiesToolWindow_AddToFavorites,
                Command = new Command(AddToFavorites, CanAddFromFavorites)
            };

            _removeFromFavoritesMenu = new ContextMenuItemViewModel
            {
                IsVisible = true,
                Header = strings.ActivitiesToolWindow_RemoveFromFavorites,
                Command = new Command(RemoveFromFavorites, CanRemoveFromFavorites)
            };

            var helpMenuCommand = new Command(DisplayHelp, CanOpenHelpMenu);
            _helpMenu = new ContextMenuItemViewModel
            {
                IsVisible = true,
                Header = strings.WorkflowDesigner_HelpMenu,
                Command = helpMenuCommand,
                Icon = _resourceIconsService?.GetDrawingImageFromKey("HelpIcon")
            };

            // The factory may return null; AddTestBenchMenuItemIfNeeded checks for that before
            // use.
            _activityTestBenchWizard = activityTestBenchWizardFactory();

            this.Tooltip = model.ToolTip;
        }

        /// <summary>
        /// A model that is not an ActivityModel also counts as discovered, since the
        /// null-conditional then yields a null Type.
        /// </summary>
        private bool IsDiscoveredActivityModel => (Model as ActivityModel)?.Type == null;

        public override void Delete()
        {
            // Deleting an activity node only removes it from favorites and does nothing when it is
            // not a favorite.
            if(CanRemoveFromFavorites())
            {
                RemoveFromFavorites();
            }
        }

        public override void DisplayHelp()
        {
            _documentationLinksService.OpenHelpLink(Model as ActivityModel);
        }

        protected override void AddMenuItems(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            // Discovered activities skip the base items, favorites and reference actions and show
            // help alone.
            if (IsDiscoveredActivityModel)
            {
                menuItems.Add(_helpMenu);
                return;
            }

            base.AddMenuItems(menuItems);
            menuItems.Add(_addToFavoritesMenu);
            menuItems.Add(_removeFromFavoritesMenu);
            menuItems.Add(_helpMenu);
            // Reference and test bench actions need a loaded type, so they are added only when
            // Type is set; the pattern match is the typed form of the IsDiscoveredActivityModel
            // check.
            if (Model is ActivityModel activityModel && activityModel.Type != null)
            {
                foreach (var controlDescription in _findActivityReferencesUiService.EnumerateActions(activityModel))
                {
                    menuItems.Add(ToContextMenuItemVM(controlDescription));
                }

                AddTestBenchMenuItemIfNeeded(menuItems, activityModel);
            }
        }

        private void AddTestBenchMenuItemIfNeeded(ObservableCollection<IContextMenuItemViewModel> menuItems, ActivityModel model)
        {
            if (_activityTestBenchWizard == null)
            {
                return;
            }

            // Single expects at most one test bench action per activity; with more than one it
            // throws.
            var testBenchAction = _activityTestBenchWizard.EnumerateActions(model);
            if (!testBenchAction.Any())
            {
                return;
            }

            menuItems.Add(ToContextMenuItemVM(testBenchAction.Single()));
        }

        public void AddToFavorites()
        {
            _favoritesService.AddFavorite((Model as ActivityModel), allowedInToolbox: true);
            this.EnsureRefresh();
        }

        public void RemoveFromFavorites()
        {
            _favoritesService.RemoveFavorite((Model as ActivityModel));
            this.EnsureRefresh();
        }

        public bool CanRemoveFromFavorites()
        {
            // Favorites are matched by ClassName only, so activities with the same class name from
            // different packages count as one favorite.
            return _favoritesService.GetCurrentActivities().Any(am => am.ClassName == (Model as ActivityModel)?.ClassName);
        }

        public bool CanAddFromFavorites()
        {
            // Add and Remove are exact opposites, so only one of the two favorites entries is
            // enabled at a time.
            return !CanRemoveFromFavorites();
        }

        /// <summary>
        /// When no embedded icon exists, the default icon is returned right away and an SVG
        /// download is started to replace it.
        /// </summary>
        /// <summary>The tree asks for the node's icon when it updates its overlays.</summary>
        public override System.Threading.Tasks.Task UpdateIconAsync()
        {
            Icon = GetIcon();
            return System.Threading.Tasks.Task.CompletedTask;
        }

        protected DrawingImage GetIcon()
        {
            var iconImage = (Model as ActivityModel)?.Icon;
            if (iconImage == null)
            {
                iconImage = GetIcon("DefaultActivityIcon");
                // The download starts only when there is no embedded icon, so an SVG never
                // overrides an embedded image; the default icon is what callers see meanwhile.
                FireUpdate();
            }

            return iconImage;
        }

        private DrawingImage GetIcon(string key) => _resourceIconsService?.GetDrawingImageFromKey(key);

        private bool CanOpenHelpMenu()
        {
            return _documentationLinksService.HasHelpLink(Model as ActivityModel);
        }

        private ContextMenuItemViewModel ToContextMenuItemVM(ActionControlDescription controlDescription)
        {
            return new ContextMenuItemViewModel
            {
                IsVisible = controlDescription.IsVisible,
                IsEnabled = controlDescription.IsEnabled,
                Header = controlDescription.Label,
                Command = controlDescription.Command,
                CommandParameter = controlDescription.CommandParameter,
                ToolTip = controlDescription.Tooltip,
                Icon = (controlDescription.IconBrush as DrawingBrush)?.ToFrozenDrawingImage()
            };
        }

        private void FireUpdate()
        {
            ActivityModel model = Model as ActivityModel;
            // Without an SVG URL the default icon stays for good.
            if (model == null || string.IsNullOrEmpty(model?.SvgIconUrl))
            {
                return;
            }

            // The work is queued on the UI dispatcher so the later Icon assignment runs on the UI
            // thread; a null result, from any download or parse failure, keeps the default icon.
            System.Windows.Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                var result = await IconFactory.GetFromSvgUrl(model.SvgIconUrl);
                if (result != null)
                {
                    this.Icon = result;
                }
            });
        }

        public delegate ActivityViewModel Factory(ITreeNodeViewModel<ToolboxItemModel> parent, ActivityModel model, DrawingImage icon = null);
    }
}
