/*
 * Connects the status-bar cloud resources service in the base class to the resources tool window.
 * The constructor passes the shared view models and services to the base and keeps the resources
 * viewer and tool window service for itself. The base decides when to subscribe and unsubscribe
 * drag handlers. The two overrides route those handlers to the DragStarted event of the viewer's
 * current view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Orchestrator.Desktop.Cloud.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Cloud.Views;
using UiPath.Studio.Orchestrator.Cloud.ViewModels.Interfaces;
using UiPath.Studio.Orchestrator.Desktop.Common.Services;
using UiPath.Studio.Orchestrator.Desktop.Folders.ViewModels;
using UiPath.Studio.Orchestrator.Folders.ViewModels;
using UiPath.Studio.OnlineServices.Services;

namespace UiPath.Studio.Orchestrator.Desktop.Cloud.Services
{
    [UsedImplicitly]
    internal sealed class CloudResourcesUiService : StatusBarCloudResourcesUiService
    {
        private readonly IResourcesViewer _resourcesViewer;
        private readonly IToolWindowService _toolWindowService;

        public CloudResourcesUiService(
            ICloudOptionsPopupButtonViewModel cloudOptionsViewModel,
            IResourcesStatusButtonViewModel resourcesStatusButtonViewModel,
            IFoldersPopupViewModel popupViewModel,
            ICloudRefreshService cloudRefreshService,
            IProjectService projectService,
            IResourcesViewer resourcesViewer,
            IStatusBarService statusBarService,
            IToolWindowService toolWindowService)
            : base(cloudOptionsViewModel, resourcesStatusButtonViewModel, popupViewModel, cloudRefreshService, projectService, statusBarService)
        {
            _resourcesViewer = resourcesViewer;
            _toolWindowService = toolWindowService;
        }

        public override void Initialize()
        {
            // IsInitialized comes from the base, so a second call returns here and the base setup
            // runs at most once through this override.
            if (IsInitialized)
            {
                return;
            }

            base.Initialize();
        }

        protected override void AddDragStarted(EventHandler<IDataObject> value)
        {
            // ViewModel is read again on each add and remove, so a handler is only detached if
            // both calls see the same view model instance.
            _resourcesViewer.ViewModel.DragStarted += value;
        }

        protected override void RemoveDragStarted(EventHandler<IDataObject> value)
        {
            _resourcesViewer.ViewModel.DragStarted -= value;
        }
    }
}
