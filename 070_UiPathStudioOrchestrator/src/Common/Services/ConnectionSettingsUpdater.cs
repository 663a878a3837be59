/*
 * Refreshes the online-services connection settings and, when the refresh asks whether to accept a
 * new server URL, shows a confirmation message box on the dispatcher and records the answer.
 * UpdateAsync clears the stored answer, passes ConfirmNewServerUrl to RefreshAsync as a callback,
 * and then reads the answer that the callback left in _isRefreshConfirmed. If the answer is yes,
 * every cloud service is refreshed with the new settings. If it is no, null settings are returned.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Orchestrator.LocalizationResources;
using System.Windows;

namespace UiPath.Studio.Orchestrator.Common.Services
{
    public class ConnectionSettingsUpdater : IConnectionSettingsUpdater
    {
        /// <summary>
        /// Answer shared by the two methods: null means no prompt was shown during the current
        /// UpdateAsync, true means confirmed and false means declined or dismissed.
        /// </summary>
        private bool? _isRefreshConfirmed;
        private readonly ICloudServicesRepository _cloudServicesRepository;
        private readonly IConnectionSettingsService _connectionSettingsService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IDispatcherService _dispatcherService;

        public ConnectionSettingsUpdater(
            ICloudServicesRepository cloudServicesRepository,
            IConnectionSettingsService connectionSettingsService,
            IMessageBoxService messageBoxService,
            IDispatcherService dispatcherService)
        {
            _cloudServicesRepository = cloudServicesRepository;
            _connectionSettingsService = connectionSettingsService;
            _messageBoxService = messageBoxService;
            _dispatcherService = dispatcherService;
        }

        public async Task<(IOnlineServicesConnectionSettings NewSettings, bool IsUpdated)> UpdateAsync(string confirmationMessage)
        {
            // Cleared first so that an answer from an earlier call is not taken for this call's
            // answer.
            _isRefreshConfirmed = null;
            IOnlineServicesConnectionSettings connectionSettings = await _connectionSettingsService.RefreshAsync(() => ConfirmNewServerUrl(confirmationMessage));
            bool isServerUrlNew = true;
            // Three outcomes: confirmed gives (new settings, true) after refreshing services;
            // declined gives (null, true); no prompt gives (settings as returned, false).
            if (_isRefreshConfirmed.HasValue)
            {
                if (_isRefreshConfirmed.Value)
                {
                    await _cloudServicesRepository.RefreshAllAsync(connectionSettings);
                }
                else
                {
                    // A declined change still reports IsUpdated as true, but with null settings.
                    connectionSettings = null;
                }
            }
            else
            {
                // No callback ran, so the settings are passed back untouched and are reported as
                // not new.
                isServerUrlNew = false;
            }
            
            return (connectionSettings, isServerUrlNew);
        }

        private bool ConfirmNewServerUrl(string confirmationMessage)
        {
            // GetValueOrDefault turns a message box closed without a choice into false, so closing
            // the box counts as declining. The OK button is captioned with the localized Refresh
            // text.
            _dispatcherService.Invoke(
                () => _isRefreshConfirmed = _messageBoxService.Error(confirmationMessage).WithButtonSet(
                    MessageBoxButton.OKCancel,
                    captions: new MessageBoxButtonCaptions { Ok = strings.Resources_Refresh }
                ).Show().GetValueOrDefault(),
                true);

            // Returns whatever the delegate stored, and false while nothing has been stored.
            return _isRefreshConfirmed.GetValueOrDefault();
        }
    }
}
