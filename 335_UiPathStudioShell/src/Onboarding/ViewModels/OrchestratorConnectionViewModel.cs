/*
 * Shared flow for onboarding pages that obtain a license by connecting to Orchestrator. Subclasses
 * supply the connection and an analytics action that runs on success. TryNavigateAway runs the
 * connection and caches an active license, warning about any restriction. When Orchestrator
 * instead demands a standalone license, it falls back to the local license. The private
 * _mandatesExternalLicense flag carries that fallback outcome to GetNextPage, which then routes to
 * license activation instead of profile selection, so GetNextPage must follow TryNavigateAway. The
 * left button leads to license-key activation.
 */
using System;
using UiPath.Studio.App.License;
using System.Threading.Tasks;
using UiPath.Licensing;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shell.Licensing;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Onboarding.Views;
using rs = UiPath.Studio.Shell.LocalizationResources.strings;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
    public abstract class OrchestratorConnectionViewModel : MultiSelectViewModel
    {
        /// <summary>
        /// Set when Orchestrator requires a standalone license and none is active locally. It is
        /// reset at the start of each TryNavigateAway so a retry starts clean.
        /// </summary>
        private bool _mandatesExternalLicense = false;
        protected readonly Func<MultiSelectionPage> _multiSelectionPageViewFactory;
        protected readonly Func<ActivateLicensePageViewModel> _activateLicensePageVMFunc;
        private readonly Func<ProfileSelectionViewModel> _profileSelectionViewModelFactory;

        protected OrchestratorConnectionViewModel(IMessageBoxService messageBoxService, 
            IShellLicenseService shellLicenseService,
            ITelemetryProvider telemetryProvider,
            ICachedLicenseService cachedLicenseService,
            Func<MultiSelectionPage> multiSelectionPageViewFactory,
            Func<ActivateLicensePageViewModel> activateLicensePageVMFunc,
            Func<ProfileSelectionViewModel> profileSelectionViewModelFactory) : base(messageBoxService, shellLicenseService, telemetryProvider, cachedLicenseService)
        {
            _multiSelectionPageViewFactory = multiSelectionPageViewFactory;
            _activateLicensePageVMFunc = activateLicensePageVMFunc;
            _profileSelectionViewModelFactory = profileSelectionViewModelFactory;
        }

        /// <summary>
        /// Reinitializes the license service and adopts its license if that license's registration
        /// state is active. Otherwise it warns with the Orchestrator error from res and flags the
        /// need for an external license. Both branches return true, so the wizard moves on to
        /// whichever page GetNextPage selects.
        /// </summary>
        protected async Task<bool> TryResolveStandaloneLicense(StudioLicenseResult res)
        {
            using (_telemetryProvider.CreateTelemetryOperationScope(nameof(TryResolveStandaloneLicense)))
            {
                await _shellLicenseService.Initialize();
                if (_shellLicenseService.License.RegistrationState.IsActiveState())
                {
                    _cachedLicenseService.License = _shellLicenseService.License;
                    return true;
                }

                ShowWarning(res.License.ErrorMessage);
                _mandatesExternalLicense = true;
                return true;
            }
        }

        public override IPageControl GetNextPage()
        {
            // Checked first, so a pending external-license requirement overrides the profile step.
            if (_mandatesExternalLicense)
            {
                return HookPage(_multiSelectionPageViewFactory(), _activateLicensePageVMFunc());
            }

            // Profile selection follows only when the wizard mode includes the Profiles flag;
            // otherwise no page follows.
            if (Parent.CurrentMode.HasFlag(OnboardingMode.Profiles))
            {
                return HookPage(_multiSelectionPageViewFactory(), _profileSelectionViewModelFactory());
            }

            return null;
        }

        public override async Task<bool> TryNavigateAway()
        {
            // Subclass hook; the base implementation always returns true.
            if (!CanNavigateAway())
            {
                return false;
            }

            try
            {
                _mandatesExternalLicense = false;
                var res = await IsBusyAsync(ConnectToOrchestrator());

                // The license is cached only when the result succeeded and its registration state
                // is active.
                if (res.Success && res.License.RegistrationState.IsActiveState())
                {
                    _cachedLicenseService.License = res.License;
                    var restrictedMessage = _shellLicenseService.GetRestrictedMessage(_cachedLicenseService.License);
                    // A non-empty restricted message is shown as a warning instead of running the
                    // success analytics.
                    if (!string.IsNullOrEmpty(restrictedMessage))
                    {
                        ShowWarning(restrictedMessage);
                    }
                    else
                    {
                        // The property returns a delegate, and this call invokes it.
                        AnalyticsActionSuccessful();
                    }

                    return true;
                }

                // Only this exact error message sends the flow to the standalone fallback rather
                // than to an error.
                if(res.License.ErrorMessage == ExceptionMessages.Orchestrator_StandaloneLicenseRequired)
                {
                    return await IsBusyAsync(TryResolveStandaloneLicense(res));
                }
                // On failure, Next is relabeled as a retry. The generic acquire error is shown
                // when the license carries no message of its own.
                NextText = rs.OnboardingWizard_TryAgainText;
                ShowError(res.License.ErrorMessage ?? ExceptionMessages.LicenseAcquireOrchestratorError);

            }
            catch (Exception ex)
            {
                // Exceptions from the connection are handled the same way instead of propagating,
                // and the page then returns false.
                NextText = rs.OnboardingWizard_TryAgainText;
                ShowError(ex);
            }

            return false;
        }

        public override IPageControl GetLeftPage()
        {
            // Records that the user chose a license key over Orchestrator before the activation
            // page opens.
            _telemetryProvider.FireEvent("UseLicenseKey", ("Value", (object)true));
            return HookPage(_multiSelectionPageViewFactory(), _activateLicensePageVMFunc());
        }


        protected virtual bool CanNavigateAway()
        {
            return true;
        }

        protected abstract Task<StudioLicenseResult> ConnectToOrchestrator();
        protected abstract Action AnalyticsActionSuccessful { get; }
    }
}
