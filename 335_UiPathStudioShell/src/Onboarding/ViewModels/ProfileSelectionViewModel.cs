/*
 * Presents one button per profile that the cached license permits, and records the user's pick on
 * the profile key resolver when leaving the page. Initialize builds the buttons and labels Next as
 * a launch action when the wizard runs in profiles-only mode. When only one profile is allowed,
 * Initialize pre-selects its button, which through the base class also requests moving forward. In
 * profiles-only mode GetNextPage returns no page. Otherwise it routes Community edition licenses
 * to channel selection and all other editions to source control plugin selection.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Core.Profile;
using UiPath.Studio.Shell.Licensing;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Onboarding.Views;
using UiPath.Studio.Shell.Profile;
using rs = UiPath.Studio.Shell.LocalizationResources.strings;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
    public class ProfileSelectionViewModel : MultiSelectViewModel
    {
        private SelectButtonViewModel _studioButton;
        private SelectButtonViewModel _studioXButton;
        private SelectButtonViewModel _studioProButton;

        private readonly Func<MultiSelectionPage> _multiSelectionPageFunc;
        private readonly Func<ChannelSelectionViewModel> _channelSelectionVMFunc;
        private readonly Func<SourceControlPluginSelectionViewModel> _sourceControlSelectionVMFunc;
        /// <summary>
        /// True only when the wizard mode equals Profiles exactly; this page is then the final one.
        /// </summary>
        private bool _isLastPage;

        private readonly string _studioLogoIconName = "StudioNewLogoIcon";
        private readonly string _studioLogoInvertedIconName = "StudioNewLogoInvertedIcon";
        private readonly string _studioXLogoIconName = "StudioXNewLogoIcon";
        private readonly string _studioXLogoInvertedIconName = "StudioXNewLogoInvertedIcon";

        private readonly IStudioProfileKeyResolver _studioProfileKeyResolver;
        private readonly IProfileConfigurationService _profileConfigurationService;

        public ProfileSelectionViewModel(IMessageBoxService messageBoxService,
            IShellLicenseService shellLicenseService,
            IStudioProfileKeyResolver studioProfileKeyResolver,
            IProfileConfigurationService profileConfigurationService,
            Func<MultiSelectionPage> multiSelectionPageFunc,
            Func<ChannelSelectionViewModel> channelSelectionVMFunc,
            Func<SourceControlPluginSelectionViewModel> sourceControlSelectionVMFunc,
            ITelemetryProvider telemetryProvider,
            ICachedLicenseService cachedLicenseService) : base(messageBoxService, shellLicenseService, telemetryProvider, cachedLicenseService)
        {
            _studioProfileKeyResolver = studioProfileKeyResolver;
            _profileConfigurationService = profileConfigurationService;
            _multiSelectionPageFunc = multiSelectionPageFunc;
            _channelSelectionVMFunc = channelSelectionVMFunc;
            _sourceControlSelectionVMFunc = sourceControlSelectionVMFunc;
        }

        public override Task Initialize()
        {
            InitializeButtons();

            // This is an equality check, not a flag test, so a mode that combines Profiles with
            // other flags does not make this page last. A null Parent also gives false.
            _isLastPage = Parent?.CurrentMode == OnboardingMode.Profiles;
            NextText = _isLastPage ? rs.LicenseButtonLaunch : rs.LicenseButtonNext;
            IsBackVisible = false;
            LargeText = rs.ProfileSelectionPage;
            SmallText = rs.ProfileSelectionPage_Subtitle;
            // With a single allowed profile, selecting it through the property fires the base
            // class's next-page request, so the user skips the choice.
            if (Buttons.Count == 1)
            {
                SelectedButton = Buttons?.First();
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds all three buttons but adds only those whose profile key the cached license
        /// allows, in the order StudioPro, Development, Business. The Development and StudioPro
        /// buttons share the same icon names.
        /// </summary>
        private void InitializeButtons()
        {
            _studioButton = new SelectButtonViewModel
            {
                LargeText = GetProfileName("Development"),
                SmallText = rs.ProfileSelectionPage_StudioButtonDescription,
                Icon = _studioLogoIconName,
                InvertedIcon = _studioLogoInvertedIconName
            };

            _studioProButton = new SelectButtonViewModel
            {
                LargeText = GetProfileName("StudioPro"),
                SmallText = rs.ProfileSelectionPage_StudioProButtonDescription,
                Icon = _studioLogoIconName,
                InvertedIcon = _studioLogoInvertedIconName
            };

            _studioXButton = new SelectButtonViewModel
            {
                LargeText = GetProfileName("Business"),
                SmallText = rs.ProfileSelectionPage_StudioXButtonDescription,
                Icon = _studioXLogoIconName,
                InvertedIcon = _studioXLogoInvertedIconName
            };

            if (_studioProfileKeyResolver.GetAllowedProfileKeys(_cachedLicenseService.License).Contains("StudioPro"))
            {
                Buttons.Add(_studioProButton);
            }

            if (_studioProfileKeyResolver.GetAllowedProfileKeys(_cachedLicenseService.License).Contains("Development"))
            {
                Buttons.Add(_studioButton);
            }

            if (_studioProfileKeyResolver.GetAllowedProfileKeys(_cachedLicenseService.License).Contains("Business"))
            {
                Buttons.Add(_studioXButton);
            }
        }

        /// <summary>
        /// Finds the profile whose key equals profileKey exactly and inserts its display name into
        /// the app title format. An unknown key gives that format with an empty name rather than
        /// failing.
        /// </summary>
        private string GetProfileName(string profileKey)
        {
            var profile = _profileConfigurationService
                .AvailableProfiles
                .FirstOrDefault(p => p.ProfileKey.Equals(profileKey));

            return string.Format(rs.AppTitle_StringFormat, profile?.DisplayName ?? string.Empty);
        }

        /// <summary>
        /// Maps the selected button back to its profile key by reference comparison. With no match
        /// the key stays empty, and that empty key is still stored on the resolver and sent to
        /// telemetry. Leaving the page is always allowed.
        /// </summary>
        public override Task<bool> TryNavigateAway()
        {
            var key = string.Empty;

            if (SelectedButton == _studioButton)
            {
                key = "Development";
            }
            else if (SelectedButton == _studioXButton)
            {
                key = "Business";
            }
            else if (SelectedButton == _studioProButton)
            {
                key = "StudioPro";
            }

            _studioProfileKeyResolver.UserChosenProfileKey = key;

            _telemetryProvider.FireEvent("ProfileSelection", ("Value", (object)key));

            return Task.FromResult(true);
        }

        public override IPageControl GetNextPage()
        {
            if (_isLastPage)
            {
                return null;
            }

            // Community edition goes to channel selection; every other edition goes to source
            // control selection.
            return _cachedLicenseService.License.Edition == Studio.App.License.Edition.Community
                ? GetChannelPage()
                : GetSourceControlPage();
        }

        private IPageControl GetChannelPage()
        {
            return HookPage(_multiSelectionPageFunc(), _channelSelectionVMFunc());
        }

        private IPageControl GetSourceControlPage()
        {
            // The source control view model creates its own page, so one instance supplies both
            // the view and its data context.
            var rightVM = _sourceControlSelectionVMFunc();
            return HookPage(rightVM.CreatePage(), rightVM);
        }

        /// <summary>
        /// Back stays permitted even though Initialize hides the Back button.
        /// </summary>
        public override bool CanGetBackPage() => true;
    }
}
