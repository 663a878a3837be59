/*
 * Drives the license-choice step of the onboarding wizard. Initialize builds the heading texts
 * from the cached license and offers an enterprise-activation button, plus a Community button when
 * auto-update is enabled. If only the enterprise button remains, the page asks the wizard to move
 * on at once, replacing itself. When the user leaves with Community chosen, the page renews the
 * Community license through the shell license service and stores the result in the cache.
 * GetNextPage then routes to enterprise activation, profile selection or channel selection, based
 * on the choice, the allowed profiles and the cached edition.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using UiPath.Licensing;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.App.License;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Core.Profile;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Onboarding.Views;
using UiPath.Studio.Shell.Profile;
using UiPath.Studio.Shell.Utilities;
using UiPath.Studio.Shell.Update;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
    public class ActivateLicensePageViewModel : MultiSelectViewModel
    {
        private readonly IProfileConfigurationService _profileConfigurationService;
        private readonly Studio.Shell.Profile.IStudioProfileKeyResolver _studioProfileKeyResolver;
        /// <summary>
        /// These factories are called on each GetNextPage call, so every navigation hooks a new
        /// page to a new view model.
        /// </summary>
        private readonly Func<EnterpriseActivationPage> _enterprisePageFunc;
        private readonly Func<EnterpriseActivationViewModel> _enterpriseVMFunc;
        private readonly Func<ProfileSelectionViewModel> _profileSelectionVMFunc;
        private readonly Func<MultiSelectionPage> _multiselectionPageFunc;
        private readonly Func<ChannelSelectionViewModel> _channelSelectionVMFunc;
        /// <summary>
        /// Set in Initialize and compared by reference against SelectedButton to tell which option
        /// the user picked.
        /// </summary>
        private SelectButtonViewModel _activateEnterprise;
        private SelectButtonViewModel _activateCommunityLicense;
        private readonly ResourceManager _resourceManager;
        private readonly IUpdateInfoService _updateInfoService;

        public ActivateLicensePageViewModel(
            IMessageBoxService messageboxService,
            Studio.Shell.Licensing.IShellLicenseService shellLicenseService,
            Studio.Shell.Profile.IStudioProfileKeyResolver studioProfileKeyResolver,
            ITelemetryProvider telemetryProvider,
            Studio.Shell.Licensing.ICachedLicenseService cachedLicenseService,
            IProfileConfigurationService profileConfigurationService,
            IUpdateInfoService updateInfoService,
            Func<EnterpriseActivationPage> enterprisePageFunc,
            Func<EnterpriseActivationViewModel> enterpriseVMFunc,
            Func<MultiSelectionPage> multiselectionPageFunc,
            Func<ProfileSelectionViewModel> profileSelectionVMFunc,
            Func<ChannelSelectionViewModel> channelSelectionVMFunc) : base(messageboxService, shellLicenseService, telemetryProvider, cachedLicenseService)
        {
            _profileConfigurationService = profileConfigurationService;
            _studioProfileKeyResolver = studioProfileKeyResolver;
            _enterprisePageFunc = enterprisePageFunc;
            _enterpriseVMFunc = enterpriseVMFunc;
            _multiselectionPageFunc = multiselectionPageFunc;
            _profileSelectionVMFunc = profileSelectionVMFunc;
            _channelSelectionVMFunc = channelSelectionVMFunc;
            // Used only to look up edition names by a key built at run time, which the strongly
            // typed string properties cannot express.
            _resourceManager = new ResourceManager(typeof(UiPath.Studio.Shell.LocalizationResources.strings));
            _updateInfoService = updateInfoService;
        }

        public override Task Initialize()
        {
            SetLargeText();
            SetSmallText();
            // Both factory methods always return a new instance, so the enterprise button is
            // always added and the button count is one exactly when auto-update is disabled.
            _activateEnterprise = CreateEnterpriseButton();
            _activateCommunityLicense = CreateCommunityButton();

            // Cleared first so that running Initialize again does not duplicate the buttons.
            Buttons.Clear();
            if (_activateEnterprise != null)
            {
                Buttons.Add(_activateEnterprise);
            }
            if (_activateCommunityLicense != null && _updateInfoService.IsAutoUpdateEnabled)
            {
                Buttons.Add(_activateCommunityLicense);
            }
            IsBackVisible = Parent.BackCommand.CanExecute();
            NextText = UiPath.Studio.Shell.LocalizationResources.strings.LicenseButtonNext;

            // With a single option there is nothing to choose, so the page requests forward
            // navigation at once; GetNextPage then sees the same single button and returns the
            // enterprise page.
            if (Buttons.Count == 1)
            {
                OnNavigateNextRequestedChanged(new OnboardingWizardEventArgs
                {
                    ReplaceCurrentPage = true,
                    PersistError = true
                });
            }
            return Task.CompletedTask;
        }

        public override bool CanGetNextPage()
        {
            return true;
        }

        public override bool CanGetBackPage()
        {
            return true;
        }

        private void SetLargeText()
        {
            // A missing license counts as not active, so the welcome text is shown.
            LargeText = _cachedLicenseService.License?.HasActiveStudioLicense() == true
                ? UiPath.Studio.Shell.LocalizationResources.strings.LicenseChange
                : UiPath.Studio.Shell.LocalizationResources.strings.LicenseWelcome;
        }

        private void SetSmallText()
        {
            // Checks run in priority order: expired registration, then any non-blank license error
            // message, then an active license, and otherwise the generic prompt; only the first
            // match sets the text.
            if (_cachedLicenseService.License?.RegistrationState == UiPath.Licensing.Library.Core.Models.RegistrationState.LicenseExpired)
            {
                SmallText = UiPath.Studio.Shell.LocalizationResources.strings.LicenseLicenseExpired;
            }
            else if (!string.IsNullOrWhiteSpace(_cachedLicenseService.License?.ErrorMessage))
            {
                SmallText = _cachedLicenseService.License.ErrorMessage;
            }
            else if (_cachedLicenseService.License?.HasActiveStudioLicense() == true)
            {
                // The key is built from the edition enum name, so Edition.Community gives
                // Edition_Name_Community; a missing resource yields a null label in the formatted
                // text.
                var currentEditionLabel = _resourceManager.GetString($"Edition_Name_{_cachedLicenseService.License.Edition}", CultureInfo.CurrentCulture);
                SmallText = string.Format(UiPath.Studio.Shell.LocalizationResources.strings.LicensePageChangeDescription, currentEditionLabel);

                // For Premium, the edition sentence is replaced by one naming a profile, taken
                // from the first allowed key in the order StudioPro, Development, Business; if
                // none of these is allowed, the edition sentence stays.
                if (_cachedLicenseService.License.Edition == Edition.Premium)
                {
                    var allowedProfiles = _studioProfileKeyResolver.GetAllowedProfileKeys(_cachedLicenseService.License);

                    if (allowedProfiles.Contains(ProfileConstants.StudioPro))
                    {
                        SmallText = string.Format(UiPath.Studio.Shell.LocalizationResources.strings.LicensePageChangeDescription2, GetProfileName(ProfileConstants.StudioPro));

                    }
                    else if (allowedProfiles.Contains(ProfileConstants.Development))
                    {
                        SmallText = string.Format(UiPath.Studio.Shell.LocalizationResources.strings.LicensePageChangeDescription2, GetProfileName(ProfileConstants.Development));

                    }
                    else if (allowedProfiles.Contains(ProfileConstants.Business))
                    {
                        SmallText = string.Format(UiPath.Studio.Shell.LocalizationResources.strings.LicensePageChangeDescription2, GetProfileName(ProfileConstants.Business));
                    }
                }
            }
            else
            {
                SmallText = UiPath.Studio.Shell.LocalizationResources.strings.LicenseRegisterPageChoose;
            }
        }

        private string GetProfileName(string profileKey)
        {
            // Matches on ProfileKey with ordinal string equality and returns null when no
            // available profile has that key.
            return _profileConfigurationService.AvailableProfiles.FirstOrDefault(p => p.ProfileKey.Equals(profileKey))?.GetShortDisplayName();
        }

        public override Task<bool> TryNavigateAway()
        {
            // Only the Community choice does work before leaving, and the result of its task
            // decides whether navigation proceeds.
            if (SelectedButton == _activateCommunityLicense)
            {
                return DoActivateCommunity();
            }
            // Every other selection, including none, completes with true.
            return Task.FromResult(SelectedButton != _activateEnterprise || true);
        }

        public override IPageControl GetNextPage()
        {
            // Choosing enterprise and the single-button fast-forward both lead to the enterprise
            // activation page; every other route depends on the cached license.
            if (SelectedButton == _activateEnterprise || IsFastForward())
            {
                return HookPage(_enterprisePageFunc(), _enterpriseVMFunc());
            }

            var allowedProfilesKeyes = _studioProfileKeyResolver.GetAllowedProfileKeys(_cachedLicenseService.License);
            // More than one allowed profile means the user must pick one, and this takes priority
            // over channel selection.
            if (allowedProfilesKeyes.Count > 1)
            {
                return HookPage(_multiselectionPageFunc(), _profileSelectionVMFunc());
            }

            if (_cachedLicenseService.License.Edition == Edition.Community)
            {
                return HookPage(_multiselectionPageFunc(), _channelSelectionVMFunc());
            }

            // Null means this step offers no further page.
            return null;
        }

        private bool IsFastForward()
        {
            return Buttons.Count == 1;
        }

        private async Task<bool> DoActivateCommunity()
        {
            using (_telemetryProvider.CreateTelemetryOperationScope("ActivateCommunityLicense"))
            {
                // An already active Community license from the licensing service is kept as it is,
                // and the renewal call is skipped.
                if (_cachedLicenseService.License.Edition == Edition.Community
                    && _cachedLicenseService.License.Provider == Studio.App.License.LicenseProvider.LicensingService
                    && _cachedLicenseService.License.RegistrationState.IsActiveState())
                {
                    return true;
                }

                var result = await IsBusyAsync(_shellLicenseService.RenewCommunityLicense());

                // The renewal is accepted only when it succeeded and carries an active Studio
                // license; otherwise the error is shown and the selection is cleared so the user
                // has to choose again.
                if (!result.Success || result.License?.HasActiveStudioLicense() != true)
                {
                    ShowError(GetErrorSummary(result), GetErrorDetails(result.Error));
                    ResetSelection();
                }
                else
                {
                    // On success the renewed license replaces the cached one, which GetNextPage
                    // and the texts read later.
                    _cachedLicenseService.License = result.License;
                }
                // Navigation proceeds only when the renewal succeeded and its registration state
                // is active.
                return result.Success && result.License.RegistrationState.IsActiveState();
            }
        }

        private SelectButtonViewModel CreateEnterpriseButton()
        {
            return new SelectButtonViewModel
            {
                LargeText = UiPath.Studio.Shell.LocalizationResources.strings.LicenseActivateLicense2,
                SmallText = UiPath.Studio.Shell.LocalizationResources.strings.LicenseActivateLicenseDescription3,
            };
        }

        private SelectButtonViewModel CreateCommunityButton()
        {
            return new SelectButtonViewModel
            {
                LargeText = UiPath.Studio.Shell.LocalizationResources.strings.LicenseStartCommunity,
                SmallText = UiPath.Studio.Shell.LocalizationResources.strings.LicenseStartCommunityDescription
            };
        }
    }
}
