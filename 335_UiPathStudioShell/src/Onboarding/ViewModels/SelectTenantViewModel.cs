/*
 * Lets a signed-in user pick the Orchestrator tenant to connect to, then reuses the base
 * connection flow to obtain a license. Initialize loads the tenants through the dispatcher and
 * builds one button per tenant when there are several. With exactly one tenant, it asks the wizard
 * to move forward at once. A failed load sets _tenantsError and turns Next into a retry that
 * reloads the tenants. Finding no tenants sends the user back to sign-in. ConnectToOrchestrator
 * disconnects, connects to the chosen tenant, acquires a license, and activates locally for
 * Community edition. The left button switches to connecting by machine key.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.Oidc;
using UiPath.Service.Api;
using UiPath.Shared.Extensions;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.App.License;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Services.Platform;
using Tenant = UiPath.Studio.Contracts.Services.Platform.Tenant;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Shell.Licensing;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Onboarding.Services;
using UiPath.Studio.Shell.Onboarding.Views;
using static UiPath.Shared.ExceptionMethods;
using rs = UiPath.Studio.Shell.LocalizationResources.strings;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
    public class SelectTenantViewModel : OrchestratorConnectionViewModel
    {
        /// <summary>
        /// Set by a failed tenant load. It makes TryNavigateAway reload instead of connecting, and
        /// it makes HasTenants return false.
        /// </summary>
        private bool _tenantsError;
        private readonly IUserOperationsService _userOperationsService;
        public IOnboardingUserOperationsVM OnboardingUserOperationsVM { get; }
        private readonly IDispatcherService _dispatcherService;
        private readonly ISettingsOperations _settingsOperations;
        private readonly Func<ConnectToOrchestratorView> _connectToOrchestratorFunc;
        private readonly Func<ConnectToOrchestratorViewModel> _connectToOrchestratorVMFunc;
        /// <summary>
        /// Null until the first successful load; each later load replaces it.
        /// </summary>
        private System.Collections.Generic.IReadOnlyCollection<Tenant> _tenants;

        public SelectTenantViewModel(
            IMessageBoxService messageBoxService, 
            IShellLicenseService shellLicenseService,
            ITelemetryProvider telemetryProvider,
            ICachedLicenseService cachedLicenseService,
            IUserOperationsService userOperationsService,
            IOnboardingUserOperationsVM onboardingUserOperationsVM,
            IDispatcherService dispatcherService,
            ISettingsOperations settingsOperations,
            Func<ConnectToOrchestratorView> connectToOrchestratorFunc,
            Func<ConnectToOrchestratorViewModel> connectToOrchestratorVMFunc,
            Func<MultiSelectionPage> multiSelectionPageViewFactory,
            Func<ActivateLicensePageViewModel> activateLicensePageVMFunc,
            Func<ProfileSelectionViewModel> profileSelectionViewModelFactory) : base(messageBoxService, shellLicenseService, telemetryProvider, cachedLicenseService, multiSelectionPageViewFactory, activateLicensePageVMFunc, profileSelectionViewModelFactory)
        {
            _userOperationsService = userOperationsService;
            OnboardingUserOperationsVM = onboardingUserOperationsVM;
            _dispatcherService = dispatcherService;
            _settingsOperations = settingsOperations;
            _connectToOrchestratorFunc = connectToOrchestratorFunc;
            _connectToOrchestratorVMFunc = connectToOrchestratorVMFunc;
        }

        public override async Task Initialize()
        {
            LargeText = rs.OnboardingWizard_ConnectTenant_LargeText;

            await GetTenants();

            // Auto-forwarding happens only after a successful load. With one tenant no buttons
            // exist, and GetSelectedTenant returns that tenant directly.
            if (!_tenantsError)
            {
                if (_tenants?.Count == 1)
                {
                    ForwardToNextPage();
                }
            }

            LeftText = rs.OnboardingWizard_UseMachineKey_LeftText;
            IsNextVisible = true;
        }

        public override bool CanGetNextPage() => true;

        public override bool CanGetBackPage() => true;

        public override bool CanGetLeftPage() => true;

        public override IPageControl GetLeftPage()
        {
            _telemetryProvider.FireEvent("UseMachineKey", ("Value", (object)true));
            return HookPage(_connectToOrchestratorFunc(), _connectToOrchestratorVMFunc());
        }

        public override async Task<bool> TryNavigateAway()
        {
            // Retry path: reload first. If several tenants now appear, stay on the page so the
            // user can choose from the new buttons. With one tenant the flow falls through and
            // connects. After another failure, HasTenants stops it.
            if (_tenantsError)
            {
                await GetTenants();
                if (_tenants?.Count > 1)
                {
                    return false;
                }
            }

            // The connection runs only when the last load succeeded with at least one tenant.
            bool res = HasTenants();
            if (res)
            {
                res = await base.TryNavigateAway();
            }

            return res;
        }

        protected override async Task<StudioLicenseResult> ConnectToOrchestrator()
        {
            var destinationTenant = GetSelectedTenant();

            // Any current server connection is dropped before connecting to the selected tenant,
            // and the license is acquired only after that connection.
            await _settingsOperations.DisconnectFromServer();
            await _userOperationsService.ConnectToOrchestrator(destinationTenant);
            var result = await _shellLicenseService.AcquireOrchestratorLicense();

            // A successful Community edition license from Orchestrator also triggers Activate with
            // null when no active local license exists.
            if (result.Success && result.License.Edition == Edition.Community
                && !await _shellLicenseService.HasActiveLocalLicense())
            {
                await _shellLicenseService.Activate(null);
            }

            return result;
        }

        /// <summary>
        /// With exactly one tenant, that tenant is returned regardless of buttons. Otherwise it
        /// returns the first tenant whose Id matches the Key of a selected button, or null if there
        /// is none or the list is null. For example, with tenants A and B and B's button selected,
        /// the result is B.
        /// </summary>
        private Tenant GetSelectedTenant()
        {
            if (_tenants?.Count != 1)
            {
                return _tenants?.FirstOrDefault(t => Buttons.Any(b => b.IsSelected && b.Key == t.Id));
            }
            else
            {
                return _tenants?.First();
            }
        }

        /// <summary>
        /// Each read returns a new delegate. The event fires only when both a selected tenant and a
        /// signed-in user id are available.
        /// </summary>
        protected override Action AnalyticsActionSuccessful
        {
            get
            {
                return () =>
                {
                    var tenant = GetSelectedTenant();
                    var onboardingCloudUserId = OnboardingUserOperationsVM.User?.Id;
                    if (tenant != null && onboardingCloudUserId != null)
                    {
                        _telemetryProvider.FireEvent(
                            "ConnectTenantSuccessful",
                            ("OnboardingCloudUserId", (object)onboardingCloudUserId), ("SelectedTenant", (object)tenant));
                    }
                };
            }
        }

        /// <summary>
        /// The whole load, including clearing and refilling Buttons, runs inside one dispatcher
        /// call. It returns true on success with at least one tenant, and false on an error or an
        /// empty list.
        /// </summary>
        private async Task<bool> GetTenants()
        {
            return await _dispatcherService.InvokeAsync(async () =>
            {
                _tenantsError = false;

                Buttons.Clear();

                try
                {
                    using (_telemetryProvider.CreateTelemetryOperationScope(nameof(GetTenants)))
                    {
                        _tenants = await IsBusyAsync(_userOperationsService.GetTenants());
                    }

                    // Buttons are built only when there are several tenants; a single tenant needs
                    // no choice.
                    if (_tenants.Count > 1)
                    {
                        _tenants.ForEach(t =>
                        {
                            Buttons.Add(
                                new SelectButtonViewModel
                                {
                                    LargeText = t.Name,
                                    Key = t.Id,
                                    IsSelected = false
                                });
                        });
                    }
                }
                catch (Exception ex)
                {
                    ex.Trace();
                    // The error flag, retry label and navigation refresh together mean the next
                    // press of Next goes through the reload path in TryNavigateAway.
                    _tenantsError = true;
                    NextText = rs.OnboardingWizard_TryAgainText;
                    ShowError(ex.Message);
                    OnNavigationChanged();
                    return false;
                }
                

                // With zero tenants, it warns using the service URL, asks the wizard to go back
                // with PersistError set, and switches sign-in to advanced mode.
                if (_tenants?.Count == 0)
                {
                    ShowWarning(string.Format(ExceptionMessages.NoTenantsAvailable, OnboardingUserOperationsVM.ServiceUrl));
                    OnNavigateBackRequestedChanged(new OnboardingWizardEventArgs { PersistError = true });
                    OnboardingUserOperationsVM.IsSignInAdvanced = true;

                    return false;
                }

                if (Buttons?.Count > 0)
                {
                    // The first tenant is preselected so Next works without a click.
                    Buttons[0].IsSelected = true;
                }

                OnNavigationChanged();

                // The Next label and subtitle change only when there is a real choice to make.
                if (_tenants?.Count > 1)
                {
                    NextText = rs.LicenseButtonNext;
                    SmallText = rs.OnboardingWizard_SelectTenant_SmallText;
                }

                return true;
            });
        }

        private void ForwardToNextPage()
        {
            // Requests forward navigation with ReplaceCurrentPage set; this is used when a single
            // tenant leaves nothing to pick.
            OnNavigateNextRequestedChanged(new OnboardingWizardEventArgs { ReplaceCurrentPage = true });
        }

        /// <summary>
        /// After an error, both the machine-key button and the Back button are shown, alongside the
        /// retry on Next.
        /// </summary>
        protected override void OnError()
        {
            IsLeftVisible = true;
            IsBackVisible = true;
        }

        private bool HasTenants()
        {
            return !_tenantsError && _tenants?.Count > 0;
        }
    }
}
