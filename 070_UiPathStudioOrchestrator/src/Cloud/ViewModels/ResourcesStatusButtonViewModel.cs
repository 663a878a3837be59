/*
 * Status bar button that mirrors the Orchestrator connection status. On registration it subscribes
 * to StatusChanged and renders the current status at once, and on unregistration it unsubscribes.
 * Status changes go through the dispatcher before the bound properties are updated. NotConfigured
 * hides the button. NotConnected, ServiceUnavailable and RobotError each get a label, an icon
 * brush and a tooltip. Any other status shows the button with null label, icon key and tooltip.
 */
using System.Windows;
using UiPath.Studio.App.Desktop.StatusBar.ViewModels;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Orchestrator.Cloud.ViewModels.Interfaces;
using UiPath.Studio.Orchestrator.LocalizationResources;

namespace UiPath.Studio.Orchestrator.Cloud.ViewModels
{
    internal class ResourcesStatusButtonViewModel : StatusBarButtonViewModel, IResourcesStatusButtonViewModel
    {
        /// <summary>
        /// Resource keys that the icon service resolves into brushes. Both error statuses share the
        /// error icon.
        /// </summary>
        private const string IconErrorKey = "OrchestratorErrorIcon";
        private const string IconNotConnectedKey = "OrchestratorNotConnectedIcon";

        private readonly IConnectionSettingsService _connectionSettingsService;
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IDispatcherService _dispatcherService;

        public ResourcesStatusButtonViewModel(IConnectionSettingsService connectionSettingsService, IResourceIconsService resourceIconsService, IDispatcherService dispatcherService)
        {
            _connectionSettingsService = connectionSettingsService;
            _resourceIconsService = resourceIconsService;
            _dispatcherService = dispatcherService;

            Padding = new Thickness(0);
            // The icon is shown in colour, not monochrome, so error and not-connected states stay
            // distinguishable.
            UseMonochromeImage = false;
        }

        public override void OnItemRegistered()
        {
            // The handler is subscribed before the current status is read, so a change in between
            // still arrives as a queued update. The initial render has no exception message, so it
            // passes an empty string.
            _connectionSettingsService.StatusChanged += ConnectionSettingsService_StatusChanged;
            Update(new ConnectionStatusEventArgs(_connectionSettingsService.Status, string.Empty));
            base.OnItemRegistered();
        }

        public override void OnItemUnregistered()
        {
            _connectionSettingsService.StatusChanged -= ConnectionSettingsService_StatusChanged;
            base.OnItemUnregistered();
        }

        private void ConnectionSettingsService_StatusChanged(object sender, ConnectionStatusEventArgs data)
        {
            // Update is queued on the dispatcher so that bound properties change on its thread,
            // whatever thread raised the event.
            _dispatcherService.BeginInvoke(() => Update(data));
        }

        private void Update(ConnectionStatusEventArgs data)
        {
            // The early return leaves the previous label, icon and tooltip in place while the
            // button is hidden.
            if (data.Status == ConnectionStatus.NotConfigured)
            {
                // 'Not Configured' status should not be visible in status bar
                IsVisible = false;
                return;
            }

            IsVisible = true;
            Label = GetLabel(data.Status);
            IconBrush = _resourceIconsService.GetBrushFromKey(GetIcon(data.Status));
            ToolTip = GetTooltip(data);
        }

        private static string GetLabel(ConnectionStatus status)
        {
            switch (status)
            {
                case ConnectionStatus.NotConnected:
                    return strings.Orchestrator_NoConfiguredConnection;

                case ConnectionStatus.ServiceUnavailable:
                    return strings.Orchestrator_ServiceUnavailable;

                case ConnectionStatus.RobotError:
                    return strings.Orchestrator_RobotError;

                default:
                    return default;
            }
        }

        private static string GetIcon(ConnectionStatus status)
        {
            switch (status)
            {
                case ConnectionStatus.NotConnected:
                    return IconNotConnectedKey;

                case ConnectionStatus.ServiceUnavailable:
                case ConnectionStatus.RobotError:
                    return IconErrorKey;

                default:
                    return default;
            }
        }

        private static string GetTooltip(ConnectionStatusEventArgs data)
        {
            switch (data.Status)
            {
                case ConnectionStatus.NotConnected:
                    return strings.Orchestrator_NotConfigured_Tooltip;

                case ConnectionStatus.ServiceUnavailable:
                    return strings.Orchestrator_RobotUnavailable_Tooltip;

                case ConnectionStatus.RobotError:
                    // Only RobotError puts the exception message into its tooltip text through the
                    // format string.
                    return string.Format(strings.Orchestrator_RobotError_Tooltip, data.ExceptionMessage);

                default:
                    return default;
            }
        }
    }
}
