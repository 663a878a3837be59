/*
 * Drives the second manual activation page, which only shows instructions. Initialize sets the
 * title and instruction text and shows Back and Next. Both navigation checks always pass, and
 * leaving the page has no side effect. The step-3 view and view model are injected once and bound
 * together in the constructor, so every forward move hands the same pair of instances to HookPage.
 */
using System.Threading.Tasks;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shell.Licensing;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Onboarding.Views;
using rs = UiPath.Studio.Shell.LocalizationResources.strings;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
    public class ManualActivationStep2ViewModel : LicensePageViewModel
    {
        private readonly ManualActivationStep3ViewModel _manualActivationStep3ViewModel;
        private readonly ManualActivationStep3View _manualActivationStep3View;
        public ManualActivationStep2ViewModel(
            ManualActivationStep3ViewModel manualActivationStep3ViewModel,
            ManualActivationStep3View manualActivationStep3View,
            IShellLicenseService shellLicenseService,
            IMessageBoxService messageBoxService,
            ITelemetryProvider telemetryProvider,
            ICachedLicenseService cachedLicenseService) : base(messageBoxService, shellLicenseService, telemetryProvider, cachedLicenseService)
        {
            _manualActivationStep3ViewModel = manualActivationStep3ViewModel;
            _manualActivationStep3View = manualActivationStep3View;
            // The DataContext is assigned once here, so the view that GetNextPage passes to
            // HookPage is already bound to its view model.
            _manualActivationStep3View.DataContext = _manualActivationStep3ViewModel;

        }

        public override Task Initialize()
        {
            IsBackVisible = true;
            IsNextVisible = true;
            LargeText = rs.LicenseManualActivationStep2Page;
            SmallText = rs.LicenseManualActivationStep2Instructions;
            return Task.CompletedTask;
        }

        public override bool CanGetBackPage() => true;

        public override bool CanGetNextPage() => true;

        /// <summary>
        /// This step has nothing to validate or save, so it returns a completed true and navigation
        /// proceeds at once.
        /// </summary>
        public override Task<bool> TryNavigateAway()
        {
            return Task.FromResult(true);
        }

        public override IPageControl GetNextPage()
        {
            return HookPage(_manualActivationStep3View, _manualActivationStep3ViewModel);
        }
    }
}
