/*
 * Opens the licensing window at a chosen starting page, each time inside a telemetry operation
 * scope. Every public entry point goes through ShowDialog. ShowDialog asks the factory for a new
 * view model, initializes it, wraps it in a window, owns the window to the main window if one
 * exists, and shows it modally with commands disabled. Open also reads the first-run flag, records
 * it on its telemetry operation, and asks for all pages. It clears the flag only when the dialog
 * result is true.
 */
using System;
using System.Windows;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.Analytics.Operations;
using UiPath.Studio.App.Desktop.Settings;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.Onboarding;
using UiPath.Studio.Shell.Onboarding.ViewModels;
using UiPath.Studio.Shared.MVVM.Commands.Interfaces;

namespace UiPath.Studio.Shell.Onboarding
{
    public class OnboardingWizard : IOnboardingWizard
    {
        /// <summary>
        /// Both factories are called once per ShowDialog, so each dialog gets its own view model
        /// and window.
        /// </summary>
        private readonly Func<LicenseViewModel, LicensingWindow> _licensingWindowFunc;
        private readonly Func<OnboardingMode, LicenseViewModel> _licensingVMFunc;
        private readonly ICommandManager _commandManager;
        private readonly IFirstRunService _firstRunService;
        private readonly ITelemetryProvider _telemetryProvider;

        public OnboardingWizard(
            Func<LicenseViewModel, LicensingWindow> licensingWindowFunc,
            Func<OnboardingMode, LicenseViewModel> licensingVMFunc,
            ICommandManager commandManager,
            IFirstRunService firstRunService,
            ITelemetryProvider telemetryProvider)
        {
            _licensingWindowFunc = licensingWindowFunc;
            _licensingVMFunc = licensingVMFunc;
            _commandManager = commandManager;
            _firstRunService = firstRunService;
            _telemetryProvider = telemetryProvider;
        }

        public bool? ShowConfigureLicensingDialog()
        {
            using (_telemetryProvider.CreateTelemetryOperationScope<OpenLicensingDialogOperation>())
            {
                return ShowDialog(OnboardingMode.ActivateLicense);
            }
        }

        public bool? ShowConfigureProfilesDialog()
        {
            using (_telemetryProvider.CreateTelemetryOperationScope<OpenProfilesDialogOperation>())
            {
                return ShowDialog(OnboardingMode.Profiles);
            }
        }

        public bool? ShowConnectToOrchestrator()
        {
            using (_telemetryProvider.CreateTelemetryOperationScope<OpenConnectToOrchestratorOperation>())
            {
                return ShowDialog(OnboardingMode.ConnectToOrchestrator);
            }
        }

        public void Open()
        {
            using (var scope = _telemetryProvider.CreateTelemetryOperationScope<OpenSignInDialogOperation>())
            {
                // The flag is read once, and that same value chooses the page flags and decides
                // whether to clear first run afterwards.
                var isFirstRun = _firstRunService.IsFirstRun;
                scope.TelemetryOperation.FirstRun = isFirstRun;

                var onboardingFlags = GetOnboardingFlags(isFirstRun);
                var result = ShowDialog(onboardingFlags);

                OnFinishOnboarding(result, isFirstRun);
            }
        }

        private void OnFinishOnboarding(bool? result, bool isFirstRunUsed)
        {
            // A null or false result leaves the first-run flag set, so the next Open again adds
            // FirstRun to the pages.
            if (result == true && isFirstRunUsed)
            {
                _firstRunService.ClearFirstRun();
            }
        }

        private OnboardingMode GetOnboardingFlags(bool isFirstRun)
        {
            // The flags are combined with bitwise OR. With isFirstRun true, the result is SignIn,
            // ConnectToOrchestrator, ActivateLicense, Profiles and FirstRun together.
            var mode = OnboardingMode.SignIn | OnboardingMode.ConnectToOrchestrator | OnboardingMode.ActivateLicense | OnboardingMode.Profiles;

            if (isFirstRun)
            {
                mode = mode | OnboardingMode.FirstRun;
            }

            return mode;

        }

        private bool? ShowDialog(OnboardingMode onboardingStartPage)
        {
            var licensingVM = _licensingVMFunc(onboardingStartPage);
            // Initialize runs before the window is built, so the view model is prepared before it
            // becomes the window's DataContext.
            licensingVM.Initialize();

            var window = _licensingWindowFunc(licensingVM);
            
            // The main window can be null, for example before it has been created. The dialog is
            // then shown with no owner.
            if (Application.Current.MainWindow != null)
            {
                window.Owner = Application.Current.MainWindow;
            }
            
            return window.ShowDialogAndDisableCommands(_commandManager);
        }
    }
}
