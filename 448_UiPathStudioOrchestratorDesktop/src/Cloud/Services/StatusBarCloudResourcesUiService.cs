using System;
using System.Windows;
using UiPath.Studio.App.Desktop.StatusBar.ViewModels;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Orchestrator.Cloud.Services;
using UiPath.Studio.Orchestrator.Cloud.ViewModels.Interfaces;
using UiPath.Studio.Orchestrator.Desktop.Common.Services;
using UiPath.Studio.Orchestrator.Folders.ViewModels;

namespace UiPath.Studio.Orchestrator.Desktop.Cloud.Services
{
    /// <summary>
    /// Puts the cloud controls in the status bar (cloud options, resources status, folders popup,
    /// then a separator); the derived service says where the drag of a resource comes from.
    /// </summary>
    internal abstract class StatusBarCloudResourcesUiService : ICloudResourcesUiService
    {
        private readonly ICloudOptionsPopupButtonViewModel _cloudOptionsViewModel;
        private readonly IResourcesStatusButtonViewModel _resourcesStatusButtonViewModel;
        private readonly IFoldersPopupViewModel _popupViewModel;
        private readonly IStatusBarService _statusBarService;
        protected readonly ICloudRefreshService _cloudRefreshService;
        protected readonly IProjectService _projectService;

        protected StatusBarCloudResourcesUiService(
            ICloudOptionsPopupButtonViewModel cloudOptionsViewModel,
            IResourcesStatusButtonViewModel resourcesStatusButtonViewModel,
            IFoldersPopupViewModel popupViewModel,
            ICloudRefreshService cloudRefreshService,
            IProjectService projectService,
            IStatusBarService statusBarService)
        {
            _cloudOptionsViewModel = cloudOptionsViewModel;
            _resourcesStatusButtonViewModel = resourcesStatusButtonViewModel;
            _popupViewModel = popupViewModel;
            _cloudRefreshService = cloudRefreshService;
            _projectService = projectService;
            _statusBarService = statusBarService;
        }

        protected bool IsInitialized { get; private set; }

        public event EventHandler<IDataObject> DragStarted
        {
            add => AddDragStarted(value);
            remove => RemoveDragStarted(value);
        }

        public virtual void Initialize()
        {
            IsInitialized = true;
            _statusBarService.RegisterStatusBarItem(_cloudOptionsViewModel, Guid.NewGuid().ToString());
            _statusBarService.RegisterStatusBarItem(_resourcesStatusButtonViewModel, Guid.NewGuid().ToString());
            _statusBarService.RegisterStatusBarItem(_popupViewModel, Guid.NewGuid().ToString());
            // A disabled empty button stands as the separator.
            _statusBarService.RegisterStatusBarItem(new StatusBarButtonViewModel { IsEnabled = false }, Guid.NewGuid().ToString());
        }

        protected abstract void AddDragStarted(EventHandler<IDataObject> value);

        protected abstract void RemoveDragStarted(EventHandler<IDataObject> value);
    }
}
