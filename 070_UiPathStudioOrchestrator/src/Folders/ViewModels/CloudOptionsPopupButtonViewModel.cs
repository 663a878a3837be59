/*
 * Drives the status bar button whose popup menu offers cloud connection actions. The menu is
 * rebuilt once at construction and again whenever the cloud status or the user operations change.
 * Each rebuild first decides whether the cloud is connected, then fills the menu on the UI
 * dispatcher. A connected cloud gets Refresh, plus Disconnect unless user info is still loading.
 * When not connected, the menu gets Connect to Orchestrator if the service is installed, and Sign
 * in otherwise. Menu items are created lazily once and reused across rebuilds.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using UiPath.Service.Api;
using UiPath.Shared.Configuration;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.StatusBar.ViewModels;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.GettingStarted;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Orchestrator.Cloud.Services;
using UiPath.Studio.Orchestrator.Cloud.ViewModels;

namespace UiPath.Studio.Orchestrator.Folders.ViewModels
{
    internal class CloudOptionsPopupButtonViewModel : StatusBarPopupButtonViewModel, ICloudOptionsPopupButtonViewModel
    {
        private readonly IDispatcherService _dispatcherService;
        private readonly IMachineConfiguration _machineConfiguration;
        private readonly ICloudViewModel _cloudViewModel;
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IUserOperationsService _userOperationsService;
        private readonly ICloudStatusCallback _cloudStatusCallback;
        private readonly ICommandFactory _commandFactory;
        private readonly ISettingsOperations _settingsOperations;
        private readonly IGettingStartedWizard _gettingStartedWizard;
        private readonly ICloudOperationsService _cloudOperationsService;
        /// <summary>
        /// Cached menu items, filled on first use by the properties below. Each rebuild re-adds
        /// these same instances instead of creating new ones.
        /// </summary>
        private IContextMenuItemViewModel _refreshMenuItem;
        private IContextMenuItemViewModel _disconnectMenuItem;
        private IContextMenuItemViewModel _signInMenuItem;
		private IContextMenuItemViewModel _connectToOrchestratorMenuItem;

        public CloudOptionsPopupButtonViewModel(
            ICloudViewModel cloudViewModel,
            IResourceIconsService resourceIconsService,
            IUserOperationsService userOperationsService,
            ICloudStatusCallback cloudStatusCallback,
            ICommandFactory commandFactory,
            ISettingsOperations settingsOperations,
            IGettingStartedWizard gettingStartedWizard,
            ICloudOperationsService cloudOperationsService,
            IDispatcherService dispatcherService,
            IMachineConfiguration machineConfiguration)
        {
            _cloudViewModel = cloudViewModel;
            _resourceIconsService = resourceIconsService;
            _userOperationsService = userOperationsService;
            _cloudStatusCallback = cloudStatusCallback;
            _commandFactory = commandFactory;
            _settingsOperations = settingsOperations;
            _gettingStartedWizard = gettingStartedWizard;
            _cloudOperationsService = cloudOperationsService;
            // Both handlers are attached before Initialize runs, so a status or user change during
            // the first build triggers another rebuild.
            _cloudStatusCallback.CloudStatusChanged += OnOrchestratorChanged_RefreshButtons;
            _userOperationsService.UserOperationsReceived += OnUserOperationsReceived_RefreshButtons;
            _dispatcherService = dispatcherService;
            _machineConfiguration = machineConfiguration;
            // Initialize returns a task that is not awaited here, so the constructor can return
            // before the first menu build finishes.
            Initialize();
        }

        private IContextMenuItemViewModel RefreshMenuItem => _refreshMenuItem ?? (_refreshMenuItem = CreateRefreshMenuItem());

        private IContextMenuItemViewModel DisconnectMenuItem => _disconnectMenuItem ?? (_disconnectMenuItem = CreateDisconnectMenuItem());

        private IContextMenuItemViewModel SignInMenuItem => _signInMenuItem ?? (_signInMenuItem = CreateSignInMenuItem());

        private IContextMenuItemViewModel ConnectToOrchestratorMenuItem => _connectToOrchestratorMenuItem ?? (_connectToOrchestratorMenuItem = CreateConnectToOrchestratorMenuItem());

		/// <summary>
		/// Opens the wizard's connect-to-Orchestrator dialog. It is shown in place of Sign in when
		/// the machine has the service installed.
		/// </summary>
		private IContextMenuItemViewModel CreateConnectToOrchestratorMenuItem()
		{
			return new ContextMenuItemViewModel()
			{
				Header = LocalizationResources.strings.Resources_ConnectToOrchestrator,
				Command = _commandFactory.CreateCommand(() => { _gettingStartedWizard.ShowConnectToOrchestratorDialog(); })
			};
		}

		private IContextMenuItemViewModel CreateSignInMenuItem()
        {
            return new ContextMenuItemViewModel
            {
                Header = LocalizationResources.strings.Resources_SignInLabel,
                Command = _commandFactory.CreateCommand(() => { _gettingStartedWizard.Open(); })
            };
        }

        private IContextMenuItemViewModel CreateDisconnectMenuItem()
        {
            return new ContextMenuItemViewModel
            {
                Header = LocalizationResources.strings.Resources_Disconnect,
                Command = _commandFactory.CreateCommand(async () => { await _settingsOperations.DisconnectFromServer(); }),
                Icon = _resourceIconsService.GetDrawingImageFromKey("CloudDisconnectIcon")
            };
        }

        /// <summary>
        /// Reuses the cloud view model's RefreshCommand rather than creating one. This item
        /// therefore shares that command's execution and can-execute state with every other binding
        /// to it.
        /// </summary>
        private IContextMenuItemViewModel CreateRefreshMenuItem()
        {
            return new ContextMenuItemViewModel
            {
                Icon = _resourceIconsService.GetDrawingImageFromKey("RefreshIcon"),
                Command = _cloudViewModel.RefreshCommand,
                Header = LocalizationResources.strings.Resources_Refresh
            };
        }

        /// <summary>
        /// async void lets this method act as an event handler. The event raiser gets control back
        /// at the first await inside RefreshButtons.
        /// </summary>
        private async void OnUserOperationsReceived_RefreshButtons(object sender, OnlineServices.Models.UserOperationsEventArgs e)
        {
            await RefreshButtons();
        }

        private async void OnOrchestratorChanged_RefreshButtons(object sender, RobotInfoChangedArgs e)
        {
            await RefreshButtons();
        }

        /// <summary>
        /// MenuItems must exist before RefreshButtons runs, because the rebuild clears and fills
        /// that collection.
        /// </summary>
        private async Task Initialize()
        {
            IconBrush = _resourceIconsService.GetBrushFromKey("OrchestratorIcon");
            ToolTip = LocalizationResources.strings.Orchestrator_Cloud_Connection;
            MenuItems = new ObservableCollection<IContextMenuItemViewModel>();
            await RefreshButtons();
        }

        private async Task RefreshButtons()
        {
            var lastStatus = _cloudStatusCallback.LastStatus;
            // A pushed status takes priority: Offline false means connected, and Offline true
            // means disconnected without any service call. The operations service is queried only
            // while no status has arrived.
            var isCloudConnected = lastStatus != null ? !lastStatus.Offline : await _cloudOperationsService.IsCloudConnected();

            // MenuItems is changed only inside this dispatcher call. The connection check above
            // finishes before it is queued.
            await _dispatcherService.InvokeAsync(() =>
            {
                MenuItems.Clear();

                var userInfo = _userOperationsService.UserInfoWrapper;
                // For example, if connected while user info is in the Loading state, the menu
                // shows only Refresh. Once user info leaves that state, or if there is no user
                // info, Disconnect is added as well.
                if (isCloudConnected)
                {
                    MenuItems.Add(RefreshMenuItem);

                    if (userInfo == null || userInfo.State != UserInfoState.Loading)
                    {
                        MenuItems.Add(DisconnectMenuItem);
                    }
                }
                else
                {
                    if (_machineConfiguration.IsServiceInstalled)
                    {
                        MenuItems.Add(ConnectToOrchestratorMenuItem);
                        // Leaving the lambda here means Sign in is added only when the service is
                        // not installed.
                        return;
                    }

                    MenuItems.Add(SignInMenuItem);
                }
            });
        }
    }
}
