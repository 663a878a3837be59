/*
 * Lets the user pick the Beta or Stable update channel during onboarding and writes the choice to
 * the update info service when the user moves on. After this step the wizard either ends, in pure
 * license-activation mode, or continues to source control plugin selection, built new from a
 * factory.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shell.Licensing;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Onboarding.Views;
using UiPath.Studio.Shell.Update;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
    public class ChannelSelectionViewModel : MultiSelectViewModel
    {
        /// <summary>
        /// Kept as a field because TryNavigateAway compares the selection against it; the beta
        /// button needs no such field.
        /// </summary>
        private SelectButtonViewModel _stableButton;
        private readonly IUpdateInfoService _updateInfoService;
        private readonly Func<SourceControlPluginSelectionViewModel> _pluginSelectionViewModelFactory;

        public ChannelSelectionViewModel(IMessageBoxService messageBoxService, IShellLicenseService shellLicenseService, IUpdateInfoService updateInfoService,
            ITelemetryProvider telemetryProvider, ICachedLicenseService cachedLicenseService, Func<SourceControlPluginSelectionViewModel> pluginSelectionViewModelFactory)
            : base(messageBoxService, shellLicenseService, telemetryProvider, cachedLicenseService)
        {
            _updateInfoService = updateInfoService;
            _pluginSelectionViewModelFactory = pluginSelectionViewModelFactory;
        }

        public override Task Initialize()
        {
            IsBackVisible = true;
            NextText = UiPath.Studio.Shell.LocalizationResources.strings.LicenseButtonLaunch;
            LargeText = UiPath.Studio.Shell.LocalizationResources.strings.ChannelSelection_LargeText;
            SmallText = UiPath.Studio.Shell.LocalizationResources.strings.ChannelSelection_SmallText;
            _stableButton = new SelectButtonViewModel
            {
                LargeText = UiPath.Studio.Shell.LocalizationResources.strings.HelpPageView_StableChannel,
                SmallText = UiPath.Studio.Shell.LocalizationResources.strings.ChannelSelection_StableSmall,
            };
            var betaButton = new SelectButtonViewModel
            {
                LargeText = UiPath.Studio.Shell.LocalizationResources.strings.HelpPageView_BetaChannel,
                SmallText = UiPath.Studio.Shell.LocalizationResources.strings.ChannelSelection_BetaSmall,
            };
            // Beta is added first, so in first-run mode it is the preselected option.
            Buttons.Clear();
            Buttons.Add(betaButton);
            Buttons.Add(_stableButton);
            // Outside first-run mode nothing is preselected, and leaving without a choice saves
            // Beta.
            if (Parent?.CurrentMode.HasFlag(OnboardingMode.FirstRun) == true)
            {
                SelectedButton = Buttons?.First();
            }
            return Task.CompletedTask;
        }

        public override IPageControl GetNextPage()
        {
            // License Activation journey ends here
            if (Parent.CurrentMode == OnboardingMode.ActivateLicense)
            {
                return null;
            }

            var sourceControlVM = _pluginSelectionViewModelFactory();
            return HookPage(sourceControlVM.CreatePage(), sourceControlVM);
        }

        public override Task<bool> TryNavigateAway()
        {
            // Anything other than the Stable button, including no selection, saves Beta.
            _updateInfoService.UpdateChannel = _stableButton == SelectedButton ? UpdateChannel.Stable : UpdateChannel.Beta;
            return Task.FromResult(true);
        }

        public override bool CanGetBackPage()
        {
            return true;
        }

        /// <summary>
        /// Left empty, so this page does nothing on a selection reset.
        /// </summary>
        public override void ResetSelection() { }
    }
}
