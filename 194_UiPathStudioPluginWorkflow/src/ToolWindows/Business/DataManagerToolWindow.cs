/*
 * Shows a data manager view inside a tool window that the user cannot close, docked on the right,
 * or minimized on the right in the compact layout. The view exists only while a project is open.
 * Loading a project wraps the view supplied by the service in a content host and shows it. Before
 * the project unloads, the view is detached and the host is disposed.
 */
using System;
using System.ComponentModel;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.MVVM;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Plugin.Workflow.ToolWindows.Business
{
    internal class DataManagerToolWindow : ToolWindowBase
    {
        private readonly IDataManagerWindowService _dataManagerWindowService;
        /// <summary>
        /// Set on each project load and cleared on unload, so it is null whenever no project is
        /// open.
        /// </summary>
        private UIElementAddInContractHost _contentHost;

        public DataManagerToolWindow(
            IDataManagerWindowService dataManagerWindowService,
            IResourceIconsService resourceIconsService,
            IProjectLoaderService projectLoaderService)
        {
            Argument.IsNotNull(nameof(dataManagerWindowService), dataManagerWindowService);

            AllowClose = false;

            // A null icon service leaves IconBrush null instead of throwing.
            IconBrush = resourceIconsService?.GetBrushFromKey("ToolsIcon");

            SetInitialState(LayoutType.OneRowPerColumn, ToolWindowState.CreateRight());
            SetInitialState(LayoutType.Compact, ToolWindowState.CreateRightMinimized());
            _dataManagerWindowService = dataManagerWindowService;

            projectLoaderService.ProjectLoaded += ProjectLoaderService_ProjectLoaded;
            projectLoaderService.ProjectUnloading += ProjectLoaderService_ProjectUnloading;
        }

        public override string DisplayName => strings.DataManagerToolWindow_DisplayName;

        private void ProjectLoaderService_ProjectLoaded(object sender, EventArgs e)
        {
            // Builds a new host on every load, wrapping whatever window the service returns at
            // that moment.
            _contentHost = new UIElementAddInContractHost(_dataManagerWindowService.GetDataManagerWindow(), this);
            WindowContent = _contentHost.View;
        }

        private void ProjectLoaderService_ProjectUnloading(object sender, EventArgs e)
        {
            // The content is detached before the host is disposed, so the window never shows a
            // disposed view. The null check covers an unload that comes without a prior load.
            WindowContent = null;
            _contentHost?.Dispose();
            _contentHost = null;
        }
    }
}
