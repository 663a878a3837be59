/*
 * Adds a toggle to the Studio data collection settings page that shows and sets the governance
 * service's SendUiDescriptors value. The toggle is registered at construction, registered again
 * under the same key on each governance state change, and unregistered on dispose. Its visibility
 * depends on the license edition and on whether telemetry is enabled.
 */
using System;
using UiPath.Studio.App.Desktop.DashboardControls.Interfaces;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.DashboardControls;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.License;
using UiPath.Studio.Contracts;
using UiPath.Studio.ObjectBrowser;
using UiPath.Studio.ObjectBrowser.Governance;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.Contracts.Configuration;

namespace UiPath.Studio.Plugin.Workflow.Settings.Services
{
    /// <summary>
    /// Register ObjectBrowser settings
    /// </summary>
    public class ObjectBrowserSettingsService : IObjectBrowserSettingsService, IDisposable
    {
        /// <summary>
        /// Key used both to register and to unregister the toggle, so the two calls refer to the
        /// same entry.
        /// </summary>
        internal const string SendObjectBrowserData = "SendObjectBrowserData";

        private readonly ISettingsUIService _settingsUiService;
        private readonly IObjectBrowserGovernanceService _objectBrowserGovernanceService;
        private readonly ICommandFactory _commandFactory;
        private readonly StudioLicense _studioLicense;
        private readonly IAppConfiguration _appConfiguration;

        public ObjectBrowserSettingsService(
            ISettingsUIService settingsUiService,
            IObjectBrowserGovernanceService objectBrowserGovernanceService,
            ICommandFactory commandFactory,
            ILicenseInfoService licenseInfoService,
            IAppConfiguration appConfiguration
            )
        {
            _settingsUiService = settingsUiService;
            _objectBrowserGovernanceService = objectBrowserGovernanceService;
            _commandFactory = commandFactory;
            _appConfiguration = appConfiguration;
            // The license object is read once here, and every later registration reuses it.
            _studioLicense = licenseInfoService.License;
            RegisterGlobalSettings();
            // Each governance change builds a new toggle view model and registers it under the
            // same key, so visibility and the initial checked state are computed again.
            objectBrowserGovernanceService.GovernanceStateChanged += (s,e) => RegisterGlobalSettings();
        }

        private void RegisterGlobalSettings()
        {
            var sendUiDescriptors = CreateSendUiDescriptors();

            _settingsUiService.Register(SettingsLocations.StudioSettingsDataCollection, sendUiDescriptors, SendObjectBrowserData);
        }

        /// <summary>
        /// The change command can run only while SendUiDescriptors.AllowEdit is true; that
        /// predicate reads governance at evaluation time. Each change is reported under
        /// "Change_SendUiDescriptorsSetting", and InitializeCommand copies the current governance
        /// Value into IsChecked.
        /// </summary>
        private DashboardToggleSwitchViewModel CreateSendUiDescriptors()
        {
            var sendUiDescriptors = new DashboardToggleSwitchViewModel
            {
                Label = global::UiPath.Studio.ObjectBrowser.LocalizationResources.Resources.SendObjectBrowserDataButton_Description,
                ChangeValueCommand = _commandFactory.CreateCommand<bool>(
                        ChangeSendObjectBrowserData,
                        _ => _objectBrowserGovernanceService.SendUiDescriptors.AllowEdit).WithAnalytics("Change_SendUiDescriptorsSetting"),
                InitializeCommand = _commandFactory.CreateCommand(
                    (DashboardToggleSwitchViewModel m) => { m.IsChecked = _objectBrowserGovernanceService.SendUiDescriptors.Value; })
            };

            // IsEnabled is fixed to true, so whether the value may be changed is left to the
            // change command's AllowEdit predicate.
            sendUiDescriptors.IsEnabled = true;

            // Shown only when the license is an Enterprise or UiPathers edition and the app
            // configuration has telemetry enabled; both are checked on every registration.
            sendUiDescriptors.IsVisible = _studioLicense.IsEnterpriseOrUiPathersEdition() &&
                                          _appConfiguration.TelemetryEnabled;

            return sendUiDescriptors;
        }

        private void ChangeSendObjectBrowserData(bool sendObjectBrowserData)
        {
            // Writes straight to the governance setting, the same value InitializeCommand reads
            // back when the toggle is set up.
            _objectBrowserGovernanceService.SendUiDescriptors.Value = sendObjectBrowserData;
        }

        private void UnregisterGlobalSettings()
        {
            _settingsUiService.Unregister(SettingsLocations.StudioSettingsDataCollection,
                ObjectBrowserSettingsService.SendObjectBrowserData);
        }

        #region IDisposable Support

        private bool _disposedValue;

        /// <summary>
        /// _disposedValue makes repeat calls do nothing, and the toggle is unregistered only on the
        /// disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    UnregisterGlobalSettings();
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support
    }
}
