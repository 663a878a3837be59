/*
 * Collects an Orchestrator URL and machine key, offers previously used connections from a
 * persisted cache, and connects the machine when the user goes forward. Initialize first checks
 * whether the current user may connect and, if not, asks the wizard to take the left navigation
 * instead, replacing this page. ConnectToOrchestrator disconnects any existing server, connects
 * with the trimmed URL and key, saves a successful connection to both the in-memory list and the
 * persisted cache, and then acquires an Orchestrator license.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Service.Api;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shell.Licensing;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Onboarding.Services;
using static UiPath.Studio.Shell.Onboarding.ViewModels.OrchestratorConnectionViewModel;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
    public class ConnectToOrchestratorViewModel : OrchestratorConnectionViewModel
    {
        private string _orchestratorUrl;
        private string _machineKey;
        private OrchestratorConnectionInfo _selectedConnectionInfo;
        private ObservableCollection<OrchestratorConnectionInfo> _connectionsCache;
        private readonly ISettingsOperations _settingsOperations;
        private readonly IOrchestratorConnectionCache _orchestratorConnectionCache;

        public ConnectToOrchestratorViewModel(
            IMessageBoxService messageBoxService,
            IShellLicenseService shellLicenseService,
            ITelemetryProvider telemetryProvider,
            ICachedLicenseService cachedLicenseService,
            ISettingsOperations settingsOperations,
            ICommandFactory commandFactory,
            IOrchestratorConnectionCache orchestratorConnectionCache,
            Func<Views.MultiSelectionPage> multiselectionPageFunc,
            Func<ProfileSelectionViewModel> profileSelectionVMFunc,
            Func<ActivateLicensePageViewModel> activateLicensePageVMFunc
            ) : base(messageBoxService, shellLicenseService, telemetryProvider, cachedLicenseService, multiselectionPageFunc, activateLicensePageVMFunc, profileSelectionVMFunc)
        {
            _settingsOperations = settingsOperations;
            _orchestratorConnectionCache = orchestratorConnectionCache;
            // The command receives the connection entry to remove as its parameter.
            RemoveConnectionStringCommand = commandFactory.CreateCommand<OrchestratorConnectionInfo>(RemoveConnectionStringExecute);
        }

        private void RemoveConnectionStringExecute(OrchestratorConnectionInfo toRemove)
        {
            // Removal needs the user's confirmation; a null or false answer leaves both caches
            // untouched.
            var result = _messageBoxService.ShowQuestion(string.Format(strings.RemoveOrchestratorConnectionStringDescription, toRemove.ConnectionUrl));
            if (result == true)
            {
                _orchestratorConnectionCache.RemoveFromCache(toRemove);
                ConnectionsCache.Remove(toRemove);
            }
        }

        public override async Task Initialize()
        {
            LargeText = UiPath.Studio.Shell.LocalizationResources.strings.OnboardingWizard_ConnectToOrchestrator_LargeText;
            SmallText = UiPath.Studio.Shell.LocalizationResources.strings.OnboardingWizard_ConnectToOrchestrator_SmallText;
            IsBackVisible = Parent.BackCommand.CanExecute();
            IsNextVisible = true;
            LeftText = UiPath.Studio.Shell.LocalizationResources.strings.OnboardingWizard_UseLicenseKey_Text;
            // The left "use license key" option shows only when the wizard mode includes the
            // ActivateLicense flag.
            IsLeftVisible = Parent.CurrentMode.HasFlag(OnboardingMode.ActivateLicense);

            // When the user may not connect, the method returns before the cache is loaded, so
            // ConnectionsCache stays unset.
            if (!await _settingsOperations.IsCurrentUserAllowedToConnect())
            {
                OnNavigateLeftRequestedChanged(new OnboardingWizardEventArgs { ReplaceCurrentPage = true });
                return;
            }

            var cachedConnectionStrings = await _orchestratorConnectionCache.GetCacheData();
            ConnectionsCache = new ObservableCollection<OrchestratorConnectionInfo>(cachedConnectionStrings);
        }

        public OrchestratorConnectionInfo SelectedConnectionInfo
        {
            get => _selectedConnectionInfo;
            set
            {
                SetIfChanged(value, ref _selectedConnectionInfo);
                if (value != null)
                {
                    // The key is copied only when the selected entry is in the loaded list;
                    // selecting null keeps the current MachineKey.
                    var cached = ConnectionsCache.FirstOrDefault(c => c == value);
                    if (cached != null)
                        MachineKey = cached.MachineKey;
                }
            }
        }

        /// <summary>
        /// Raw input is stored untrimmed and trimmed here for validation, telemetry and connecting,
        /// so "  abc  " gives "abc".
        /// </summary>
        public string TrimmedOrchestratorUrl => OrchestratorUrl?.Trim();

        public string OrchestratorUrl
        {
            get => _orchestratorUrl;
            set
            {
                SetIfChanged(value, ref _orchestratorUrl);
                // Raised after every change so the wizard can check CanGetNextPage again.
                OnNavigationChanged();
            }
        }

        public string MachineName => Environment.MachineName;

        public ObservableCollection<OrchestratorConnectionInfo> ConnectionsCache
        {
            get => _connectionsCache;
            set => SetIfChanged(value, ref _connectionsCache);
        }

        public ICommand RemoveConnectionStringCommand { get; }

        public string MachineKey
        {
            get => _machineKey;
            set
            {
                // Unlike the URL, the key is trimmed when stored, so whitespace-only input becomes
                // empty and blocks Next.
                SetIfChanged(value?.Trim(), ref _machineKey);
                OnNavigationChanged();
            }
        }

        public override bool CanGetLeftPage()
        {
            return true;
        }

        public override bool CanGetBackPage()
        {
            return true;
        }

        public override bool CanGetNextPage()
        {
            // A URL of only spaces trims to empty, so Next stays disabled until both values have
            // content.
            return !string.IsNullOrEmpty(TrimmedOrchestratorUrl)
                && !string.IsNullOrEmpty(_machineKey);
        }

        protected override Action AnalyticsActionSuccessful => () =>
        {
            // The success event is sent only when both the key and the URL are set.
            if (_machineKey != null && TrimmedOrchestratorUrl != null)
            {
                _telemetryProvider.FireEvent("ConnectOrchestratorSuccessful", ("OrchestratorUrl", TrimmedOrchestratorUrl));
            }
        };

        protected override async Task<Licensing.StudioLicenseResult> ConnectToOrchestrator()
        {
            using (_telemetryProvider.CreateTelemetryOperationScope("ConnectToOrchestrator"))
            {
                // Any current server connection is dropped first, so the new parameters apply from
                // a clean state.
                await _settingsOperations.DisconnectFromServer();
                var parameters = new ConnectToServerParameters(TrimmedOrchestratorUrl, _machineKey);

                // The connection is cached only when ConnectToServer reports true; the license is
                // requested afterwards whatever that result was.
                await WithSaveToCache(_settingsOperations.ConnectToServer(parameters, System.Threading.CancellationToken.None));

                return await _shellLicenseService.AcquireOrchestratorLicense(shouldEnableSubscriptions: true);
            }
        }

        private async Task WithSaveToCache(Task<bool> task)
        {
            using (_telemetryProvider.CreateTelemetryOperationScope("WithSaveToCache"))
            {
                if (await task)
                {
                    var connection = new OrchestratorConnectionInfo(TrimmedOrchestratorUrl, MachineKey);

                    AddToMemoryCache(connection);
                    await _orchestratorConnectionCache.AddToCache(connection);
                }
            }
        }

        private void AddToMemoryCache(OrchestratorConnectionInfo connectionInfo)
        {
            using (_telemetryProvider.CreateTelemetryOperationScope("AddToMemoryCache"))
            {
                // Entries are deduplicated by URL only: reconnecting to a known URL with a
                // different key adds no new in-memory entry, though the persisted cache still
                // receives it.
                if (!ConnectionsCache.Any(c => c.ConnectionUrl == connectionInfo.ConnectionUrl))
                {
                    ConnectionsCache.Add(connectionInfo);
                }
            }
        }
    }
}
