/*
 * Handles the third manual activation page, where the user pastes an activation response that is
 * sent to the license service for offline activation. Setting ActivationResponse refreshes
 * navigation, so Next is enabled only while the text is not blank. TryNavigateAway performs the
 * activation and stores the license in the cached license service. GetNextPage then reads that
 * cached license, so it relies on TryNavigateAway having succeeded first. A profile selection page
 * follows only when the license allows more than one profile.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shell.Licensing;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Onboarding.Views;
using UiPath.Studio.Shell.Profile;
using UiPath.Studio.App.License;
using rs = UiPath.Studio.Shell.LocalizationResources.strings;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
    public class ManualActivationStep3ViewModel : LicensePageViewModel
    {
        private string _activationResponse;

        private readonly IStudioProfileKeyResolver _studioProfileKeyResolver;
        private readonly Func<MultiSelectionPage> _multiSelectionPageViewFactory;
        private readonly Func<bool, ProfileSelectionViewModel> _profileSelectionViewModelFactory;

        public ManualActivationStep3ViewModel(
            IMessageBoxService messageBoxService,
            IShellLicenseService shellLicenseService,
            IStudioProfileKeyResolver studioProfileKeyResolver,
            ITelemetryProvider telemetryProvider,
            ICachedLicenseService cachedLicenseService,
            Func<MultiSelectionPage> multiSelectionPageViewFactory,
            Func<bool, ProfileSelectionViewModel> profileSelectionViewModelFactory ) : base(messageBoxService, shellLicenseService, telemetryProvider, cachedLicenseService)
        {
            _studioProfileKeyResolver = studioProfileKeyResolver;
            _multiSelectionPageViewFactory = multiSelectionPageViewFactory;
            _profileSelectionViewModelFactory = profileSelectionViewModelFactory;
        }

        public override Task Initialize()
        {
            IsBackVisible = true;
            IsNextVisible = true;
            LargeText = rs.LicenseManualActivationStep3Page;
            SmallText = rs.LicenseManualActivationStep3PageInstructions1;
            return Task.CompletedTask;
        }

        public string ActivationResponse
        {
            get { return _activationResponse; }
            set
            {
                SetIfChanged(value, ref _activationResponse);
                // Raised after every set, including unchanged values, so the enabled state of Next
                // re-checks CanGetNextPage as the text changes.
                OnNavigationChanged();
            }
        }

        public override async Task<bool> TryNavigateAway()
        {
            // Surrounding whitespace is trimmed from the pasted response before offline
            // activation. IsBusyAsync wraps the call while it runs.
            var studioLicenceResult = await IsBusyAsync(_shellLicenseService.ActivateOffline(ActivationResponse.Trim()));

            // A successful call is still rejected when the returned license has no active Studio
            // license. Both cases show the error and keep the user on this page by returning
            // false.
            if (!studioLicenceResult.Success || !studioLicenceResult.License.HasActiveStudioLicense())
            {
                ShowError(GetErrorSummary(studioLicenceResult),GetErrorDetails(studioLicenceResult.Error));
                return false;
            }

            // Only a fully accepted license reaches the cache, which GetNextPage reads next.
            _cachedLicenseService.License = studioLicenceResult.License;
            return true;
        }

        public override bool CanGetBackPage() => true;

        public override bool CanGetNextPage() => !string.IsNullOrWhiteSpace(ActivationResponse);
        public override IPageControl GetNextPage()
        {
            // With zero or one allowed profile there is nothing to choose. For example, two
            // allowed keys produce the selection page, built with true passed to its factory.
            if (_studioProfileKeyResolver.GetAllowedProfileKeys(_cachedLicenseService.License).Count > 1)
            {
                return HookPage(_multiSelectionPageViewFactory(), _profileSelectionViewModelFactory(true));
            }

            // Null means no further page follows this step.
            return null;
        }
    }
}
