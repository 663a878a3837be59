/*
 * Adds the cloud resources UI to the shell once. Initialize registers four status bar items: the
 * cloud options button, the resources status button, the folders popup and a disabled separator.
 * It then adds the resources viewer as a tool window. Each item is registered under a key built
 * from a fresh GUID per service instance. DragStarted forwards subscriptions straight to the
 * resources viewer's view model, so handlers attached here run when a drag starts in that viewer.
 */
using System;
using System.Windows;
using UiPath.Studio.App.Desktop.StatusBar.ViewModels;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Orchestrator.Cloud.Services;
using UiPath.Studio.Orchestrator.Cloud.ViewModels;
using UiPath.Studio.Orchestrator.Cloud.ViewModels.Interfaces;
using UiPath.Studio.Orchestrator.Cloud.Views;
using UiPath.Studio.Orchestrator.Folders.ViewModels;

namespace UiPath.Studio.Orchestrator.Folders.Services
{
    internal class CloudResourcesUiService : ICloudResourcesUiService
    {
        private readonly ICloudOptionsPopupButtonViewModel _cloudOptionsViewModel;
        private readonly IResourcesStatusButtonViewModel _resourcesStatusButtonViewModel;
        private readonly IFoldersPopupViewModel _popupViewModel;
        private readonly IResourcesViewer _resourcesViewer;
        private readonly IStatusBarService _statusBarService;
        private readonly IToolWindowService _toolWindowService;
        /// <summary>
        /// Each key is generated once and held in a field, so every item keeps one distinct key for
        /// the lifetime of this instance.
        /// </summary>
        private readonly string _foldersPopUpKey = Guid.NewGuid().ToString();
        private readonly string _refreshButtonKey = Guid.NewGuid().ToString();
        private readonly string _statusButtonKey = Guid.NewGuid().ToString();
        private readonly string _separatorKey = Guid.NewGuid().ToString();

        /// <summary>
        /// Set on the first Initialize call. Later calls return before registering anything, so
        /// items and the tool window are not added twice.
        /// </summary>
        private bool _isInitialized;

        public CloudResourcesUiService(
            ICloudOptionsPopupButtonViewModel cloudOptionsViewModel,
            IResourcesStatusButtonViewModel resourcesStatusButtonViewModel,
            IFoldersPopupViewModel popupViewModel,
            IResourcesViewer resourcesViewer,
            IStatusBarService statusBarService,
            IToolWindowService toolWindowService)
        {
            _cloudOptionsViewModel = cloudOptionsViewModel;
            _resourcesStatusButtonViewModel = resourcesStatusButtonViewModel;
            _popupViewModel = popupViewModel;
            _resourcesViewer = resourcesViewer;
            _statusBarService = statusBarService;
            _toolWindowService = toolWindowService;
        }

        public event EventHandler<IDataObject> DragStarted
        {
            // Add and remove both go to whatever ViewModel the viewer holds at that moment. A
            // handler is detached only if that is the same view model it was added to.
            add => _resourcesViewer.ViewModel.DragStarted += value;
            remove => _resourcesViewer.ViewModel.DragStarted -= value;
        }

        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;

            // A plain button with no command, disabled so it cannot be clicked, fills the
            // separator slot.
            var separatorVm = new StatusBarButtonViewModel()
            {
                IsEnabled = false
            };

            _statusBarService.RegisterStatusBarItem(_cloudOptionsViewModel, _refreshButtonKey);
            _statusBarService.RegisterStatusBarItem(_resourcesStatusButtonViewModel, _statusButtonKey);
            _statusBarService.RegisterStatusBarItem(_popupViewModel, _foldersPopUpKey);
            _statusBarService.RegisterStatusBarItem(separatorVm, _separatorKey);
            _toolWindowService.AddToolWindow(_resourcesViewer);
        }
    }
}
