/*
 * Provides the package nodes of the toolbox tree. PackageCategoryModel is a category named after
 * an activity's package that keeps that activity. PackageCategoryViewModel offers install and
 * package-manager entries when that activity has no class name. Each entry builds a search result
 * from the activity and hands it to the type cache service, which does the work.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    internal sealed class PackageCategoryModel : CategoryModel
    {
        /// <summary>
        /// base(null) gives the default sorted, unique child collection; the null display name is
        /// replaced right after by the package display name.
        /// </summary>
        public PackageCategoryModel(ActivityModel activityModel) : base(null)
        {
            this.ActivityModel = activityModel;
            this.Name = activityModel.PackageDisplayNameOrDefault;
        }

        /// <summary>
        /// The activity that created the node; later activities of the same package reuse the node
        /// and are not stored here.
        /// </summary>
        public ActivityModel ActivityModel { get; }
    }

    internal sealed class PackageCategoryViewModel : TreeNodeViewModel<ToolboxItemModel>
    {
        private readonly ContextMenuItemViewModel _installPackageModelItemMenu;

        private readonly ContextMenuItemViewModel _openPackageManagerItemMenu;

        private readonly ITypeCacheService _typeCacheService;

        public PackageCategoryViewModel(ITreeNodeViewModel<ToolboxItemModel> parent, ToolboxItemModel model, ITypeCacheService typeCacheService, IResourceIconsService resourceIconsService, ICommandFactory commandFactory) : base(parent, model, resourceIconsService: resourceIconsService)
        {
            // Both commands use CanExecute, the same condition that decides whether the entries
            // are shown at all.
            _installPackageModelItemMenu = new ContextMenuItemViewModel
            {
                IsVisible = true,
                Header = strings.ActivitiesToolWindow_InstallPackage,
                Command = commandFactory.CreateTaskCommand(ExecuteInstallPackageAsync, CanExecute),
                Icon = _resourceIconsService?.GetDrawingImageFromKey("GetLatestIcon")
            };

            _openPackageManagerItemMenu = new ContextMenuItemViewModel
            {
                IsVisible = true,
                Header = strings.ActivitiesToolWindow_OpenPackageManager,
                Command = commandFactory.CreateTaskCommand(ExecuteManagePackageAsync, CanExecute),
                Icon = _resourceIconsService?.GetDrawingImageFromKey("OpenPackageManager")
            };

            _typeCacheService = typeCacheService;
        }

        /// <summary>
        /// Null when the model is a plain category rather than a package node.
        /// </summary>
        private ActivityModel ActivityModel => (Model as PackageCategoryModel)?.ActivityModel;

        protected override void AddMenuItems(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            // Package actions are placed before the base items in the menu.
            if (CanExecute())
            {
                menuItems.Add(_installPackageModelItemMenu);
                menuItems.Add(_openPackageManagerItemMenu);
            }

            base.AddMenuItems(menuItems);
        }

        private bool CanExecute()
        {
            // True when the activity has no class name, and also when ActivityModel is null, which
            // is why both execute methods check for null again.
            return string.IsNullOrEmpty(this.ActivityModel?.ClassName);
        }

        private async Task ExecuteInstallPackageAsync()
        {
            if (this.ActivityModel == null)
            {
                return;
            }

            // Both commands build the same search result, tagged as coming from a click on an
            // unrecognized activity.
            var result = DiscoveredActivitySearchResult.Create(this.ActivityModel, addActivityTrigger: AddActivityTrigger.UnrecognizedActivityClick);

            await _typeCacheService.AddPackageInProject(result);
        }

        private async Task ExecuteManagePackageAsync()
        {
            if (this.ActivityModel == null)
            {
                return;
            }

            var result = DiscoveredActivitySearchResult.Create(this.ActivityModel, addActivityTrigger: AddActivityTrigger.UnrecognizedActivityClick);

            await _typeCacheService.ManagePackage(result);
        }
    }
}
