/*
 * Drives the status bar popup that shows the current Orchestrator folder and lets the user pick
 * another. While registered, it listens for folder context changes and connection status changes.
 * Each change rebuilds visibility, the menu and the label from the folder context. The menu has
 * one item per selectable folder, bound to the folder selector's select command. Event-driven
 * updates are queued to the dispatcher, while the update on registration runs directly.
 * Unregistering detaches both handlers and empties the menu.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.StatusBar.ViewModels;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Orchestrator.Folders.Models;
using UiPath.Studio.Orchestrator.Folders.Services;

namespace UiPath.Studio.Orchestrator.Folders.ViewModels
{
    internal class FoldersPopupViewModel : StatusBarPopupButtonViewModel, IFoldersPopupViewModel
    {
        private const string IconConnectedKey = "OrchestratorValidIcon";

        private readonly IFoldersService _foldersService;
        private readonly IFolderSelectorViewModel _folderSelectorViewModel;
        private readonly IConnectionSettingsService _connectionSettingsService;
        private readonly IDispatcherService _dispatcherService;

        public FoldersPopupViewModel(
            IFoldersService foldersService,
            IFolderSelectorViewModel folderSelectorViewModel,
            IConnectionSettingsService connectionSettingsService,
            IDispatcherService dispatcherService,
            IResourceIconsService resourceIconsService)
        {
            _foldersService = foldersService;
            _connectionSettingsService = connectionSettingsService;
            
            MenuItems = new ObservableCollection<IContextMenuItemViewModel>();
            _dispatcherService = dispatcherService;
            UseMonochromeImage = false;
            // The icon is set once from this key and is not changed by any status update in this
            // class.
            IconBrush = resourceIconsService.GetBrushFromKey(IconConnectedKey);
            _folderSelectorViewModel = folderSelectorViewModel;
        }

        /// <summary>
        /// Subscribing here and detaching in OnItemUnregistered limits event handling to the time
        /// the item is registered. The direct Update shows the current context without waiting for
        /// the first event.
        /// </summary>
        public override void OnItemRegistered()
        {
            _foldersService.ContextChanged += FoldersService_ContextChanged;
            _connectionSettingsService.StatusChanged += ConnectionSettingsService_StatusChanged;

            Update(_foldersService.Context);

            base.OnItemRegistered();
        }

        public override void OnItemUnregistered()
        {
            _foldersService.ContextChanged -= FoldersService_ContextChanged;
            _connectionSettingsService.StatusChanged -= ConnectionSettingsService_StatusChanged;
            MenuItems.Clear();

            base.OnItemUnregistered();
        }

        private void Update(IFoldersContext context)
        {
            // A null context or null Items makes the lifted comparison false and hides the button.
            // For example, three folders while Connected shows it, but three folders while
            // disconnected, or zero folders, hides it.
            IsVisible = context?.Items?.Count() > 0 && _connectionSettingsService.Status == OnlineServices.Models.ConnectionStatus.Connected;

            GenerateMenuItems(context);
            UpdateLabel(context);
        }

        private void GenerateMenuItems(IFoldersContext context)
        {
            // Clearing before the null check means a null context leaves an empty menu rather than
            // the previous folders.
            MenuItems.Clear();
            if (context?.Items == null)
            {
                return;
            }

            List<ActionControlDescription> controlDescriptions = new List<ActionControlDescription>();
            // Folders that are not selectable are left out of the menu but still count toward
            // visibility in Update.
            foreach (FolderResource folderResource in context.Items.Where(o => o.IsSelectable))
            {
                NestedMenuItem menuItemDescription = new NestedMenuItem
                {
                    Label = folderResource.FullyQualifiedName,
                    Tooltip = LocalizationResources.strings.Folders_FolderName + folderResource.FullyQualifiedName
                              + Environment.NewLine + LocalizationResources.strings.Folders_FolderDescription + folderResource.Description,
                    Command = _folderSelectorViewModel.SelectFolderCommand,
                    CommandParameter = folderResource
                };
                controlDescriptions.Add(menuItemDescription);
            }

            foreach (ActionControlDescription description in controlDescriptions)
            {
                ContextMenuItemViewModel menuItem = new ContextMenuItemViewModel(description);
                MenuItems.Add(menuItem);
            }
        }

        private void UpdateLabel(IFoldersContext context)
        {
            var connectionSettings = context?.ConnectionSettings;

            // Without connection data, the label and tooltip keep their previous values rather
            // than being cleared.
            if (connectionSettings != null && connectionSettings.HasData)
            {
                // With no current folder, the label and tooltip show the localized no-folder text.
                string displayFolderName = context?.CurrentItem?.FullyQualifiedName ?? LocalizationResources.strings.Folders_NoCurrentFolder;

                var sb = new StringBuilder();
                sb.Append(LocalizationResources.strings.Orchestrator_Url);
                sb.Append(connectionSettings.ServerUrl);
                // The tooltip has two lines: the server URL after the Orchestrator URL label, then
                // the folder name after its label.
                sb.AppendLine();
                sb.Append(LocalizationResources.strings.Folders_FolderName);
                sb.Append(displayFolderName);
                ToolTip = sb.ToString();
                Label = displayFolderName;
            }
        }

        private void FoldersService_ContextChanged(object sender, IFoldersContext context)
        {
            // Queued through the dispatcher, so Update changes MenuItems and the display
            // properties there instead of on the thread that raised the event.
            _dispatcherService?.BeginInvoke(() => Update(context), true);
        }

        private void ConnectionSettingsService_StatusChanged(object sender, OnlineServices.Models.ConnectionStatusEventArgs e)
        {
            // The status event carries no context, so the queued update reads the service's
            // current Context when it runs.
            _dispatcherService?.BeginInvoke(() => Update(_foldersService.Context), true);
        }
    }
}
