/*
 * Drives the onboarding sign-in page: it picks a service URL, signs the user in through
 * IUserOperationsService, publishes the user and URL to the shared IOnboardingUserOperationsVM,
 * and hands off to tenant selection or, on the left path, to Orchestrator connection. Navigation
 * takes two steps: the first TryNavigateAway signs in and stays, then schedules a next request
 * that passes because _isSignedIn is set. SignInCommand resets that flag so a fresh sign-in runs,
 * and Initialize needs Parent set because it reads the wizard mode.
 */
using System;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Oidc;
using UiPath.Service.Api;
using UiPath.Shared;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Settings;
using UiPath.Studio.App.URL;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.OnlineServices.Services;
using SignInParameters = UiPath.Studio.OnlineServices.Services.SignInParameters;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shared.Utilities;
using UiPath.Studio.Shell.Licensing;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Onboarding.Services;
using UiPath.Studio.Shell.Onboarding.Views;
using UiPath.Studio.Shell.Oidc.Extensions;
using UiPath.Studio.Shell.Onboarding.Utils;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
    using UiPath.Studio.Shell.Onboarding.Services;

    using UiPath.Studio.Shell.Oidc.Extensions;


    public class SignInViewModel : LicensePageViewModel
    {
        /// <summary>
        /// Fallback used by Initialize when the configuration supplies no service URL.
        /// </summary>
        private const string _defaultServiceUrl = "https://cloud.service.example";

        private string _serviceUrl;
        private bool _isAdvanced;
        /// <summary>
        /// Set after a successful SignIn so the next TryNavigateAway lets the wizard move on
        /// without signing in again; cleared by Initialize and SignInExecute.
        /// </summary>
        private bool _isSignedIn;

        private readonly ICommandFactory _commandFactory;
        private readonly IUserOperationsService _userOperationsService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IApplicationWindowStateService _windowStateService;
        private readonly IOnboardingUserOperationsVM _onboardingOperationsVM;
        private readonly IAppLauncherService _appLauncherService;
        private readonly Func<ConnectToOrchestratorView> _connectToOrchestratorFunc;
        private readonly Func<ConnectToOrchestratorViewModel> _connectToOrchestratorVMFunc;
        private readonly Func<SelectTenantView> _selectTenantViewFunc;
        private readonly Func<SelectTenantViewModel> _selectTenantViewModelFunc;

        public SignInViewModel(
            IMessageBoxService messageBoxService,
            IShellLicenseService shellLicenseService,
            ICachedLicenseService cachedLicenseService,
            ICommandFactory commandFactory,
            IUserOperationsService userOperationsService,
            IDispatcherService dispatcherService,
            IApplicationWindowStateService windowStateService,
            IOnboardingUserOperationsVM onboardingOperationsVM,
            IAppLauncherService appLauncherService,
            ITelemetryProvider telemetryProvider,
            Func<ConnectToOrchestratorView> connectToOrchestratorFunc,
            Func<ConnectToOrchestratorViewModel> connectToOrchestratorVMFunc,
            Func<SelectTenantView> selectTenantViewFunc,
            Func<SelectTenantViewModel> selectTenantViewModelFunc)
            : base(messageBoxService, shellLicenseService, telemetryProvider, cachedLicenseService)
        {
            _commandFactory = commandFactory;
            _userOperationsService = userOperationsService;
            _dispatcherService = dispatcherService;
            _windowStateService = windowStateService;
            _onboardingOperationsVM = onboardingOperationsVM;
            _appLauncherService = appLauncherService;
            _connectToOrchestratorFunc = connectToOrchestratorFunc;
            _connectToOrchestratorVMFunc = connectToOrchestratorVMFunc;
            _selectTenantViewFunc = selectTenantViewFunc;
            _selectTenantViewModelFunc = selectTenantViewModelFunc;

            _userOperationsService.BringToFront += UserOperationsService_BringToFront;
            _onboardingOperationsVM.UserOperationsChanged += OnboardingOperationsVM_UserOperationsChanged;

            GoToDocumentationCommand = commandFactory.CreateCommand(GoToDocumentation);
        }

        public override async Task Initialize()
        {
            SignInCommand = _commandFactory.CreateTaskCommand(SignInExecute);

            // Outside first run the advanced options start expanded, which also shows the left
            // path when the mode includes ConnectToOrchestrator.
            if (!Parent.CurrentMode.HasFlag(OnboardingMode.FirstRun))
            {
                IsAdvanced = true;
            }

            var isInteractiveConnectEnabled = await _userOperationsService.IsInteractiveConnectEnabled();

            // The page asks to navigate left with ReplaceCurrentPage set and returns early, so
            // ServiceUrl and the page texts stay unset.
            if (!isInteractiveConnectEnabled)
            {
                OnNavigateLeftRequestedChanged(new OnboardingWizardEventArgs { ReplaceCurrentPage = true });
                return;
            }

            LargeText = strings.OnboardingWizard_SigningIn_LargeText;

            var configServiceUrl = await _userOperationsService.GetConfigServiceUrl();
            ServiceUrl = string.IsNullOrEmpty(configServiceUrl) ? _defaultServiceUrl : configServiceUrl;

            LeftText = strings.OnboardingWizard_UseMachineKey_LeftText;

            _isSignedIn = false;
        }

        public ICommand SignInCommand { get; private set; }

        public ICommand GoToDocumentationCommand { get; }

        public bool IsAdvanced
        {
            get => _isAdvanced;
            set
            {
                // The steps below run even when the value is unchanged, so navigation state is
                // recomputed on every assignment.
                SetIfChanged(value, ref _isAdvanced);

                var hasMachineKeyWorkflow = Parent?.CurrentMode.HasFlag(OnboardingMode.ConnectToOrchestrator) == true;

                // Example: FirstRun alone gives false even when advanced;
                // SignIn|ConnectToOrchestrator with advanced on gives true. A null Parent counts
                // as no ConnectToOrchestrator.
                IsLeftVisible = _isAdvanced && hasMachineKeyWorkflow;

                OnNavigationChanged();
            }
        }

        public string ServiceUrl
        {
            get => _serviceUrl;
            set
            {
                // Values are trimmed, so whitespace-only input becomes empty and CanGetNextPage
                // turns false.
                SetIfChanged(value?.Trim(), ref _serviceUrl);
                OnNavigationChanged();
            }
        }

        public override async Task<bool> TryNavigateAway()
        {
            // Second pass, reached through the navigation scheduled below after sign-in succeeded.
            if (_isSignedIn)
            {
                return true;
            }

            try
            {
                var signInParameters = new SignInParameters(ServiceUrl);
                var userInfo = await _userOperationsService.SignIn(signInParameters);

                IsBusy = false;

                _telemetryProvider.FireEvent(SignInAnalyticsFriendlyNames.SingInSuccessful, (SignInAnalyticsFriendlyNames.OnboardingCloudUserId, userInfo.Id));

                _isSignedIn = true;
                // Setting User raises UserOperationsChanged, which may switch this page to
                // advanced mode through the handler below.
                _onboardingOperationsVM.User = userInfo;
                _onboardingOperationsVM.ServiceUrl = ServiceUrl;

                // Returning false keeps the wizard here; the dispatched request re-enters
                // TryNavigateAway, which then returns true because _isSignedIn is already set.
                _dispatcherService.BeginInvoke(() => OnNavigateNextRequestedChanged(EventArgs.Empty));
                return false;
            }
            catch (TimeoutException)
            {
                // Ignore timeouts as those might be expected timeouts on retries
            }
            catch (Exception ex)
            {
                // Other failures are traced and their message shown; the flag stays false so the
                // next attempt signs in again.
                ExceptionMethods.Trace(ex);

                ShowError(ex.Message);
            }

            // Failure paths end here, including the silently ignored timeout, so busy is cleared
            // for them too.
            IsBusy = false;
            return false;
        }

        public override bool CanGetNextPage()
        {
            return !string.IsNullOrEmpty(_serviceUrl);
        }

        public override IPageControl GetNextPage()
        {
            // Each call creates a fresh tenant view and view model from the factories.
            return HookPage(_selectTenantViewFunc(), _selectTenantViewModelFunc());
        }

        public override IPageControl GetLeftPage()
        {
            // Fires the UseMachineKey telemetry every time the left page is built.
            _telemetryProvider.FireEvent(SignInAnalyticsFriendlyNames.UseMachineKey, (SignInAnalyticsFriendlyNames.Value, true));

            return HookPage(_connectToOrchestratorFunc(), _connectToOrchestratorVMFunc());
        }

        public override bool CanGetLeftPage()
        {
            return true;
        }

        private async Task SignInExecute()
        {
            // Forgetting the previous sign-in forces TryNavigateAway to call SignIn again with the
            // current URL.
            _isSignedIn = false;
            OnNavigationChanged();

            if (CanGetNextPage())
            {
                OnNavigateNextRequestedChanged(EventArgs.Empty);
            }

        }

        private void UserOperationsService_BringToFront(object sender, EventArgs e)
        {
            _windowStateService.BringMainWindowToFront();

            // Busy stays on until TryNavigateAway clears it after SignIn returns or fails.
            IsBusy = true;
        }

        private void OnboardingOperationsVM_UserOperationsChanged(object sender, EventArgs e)
        {
            // Only a true flag acts: turning IsSignInAdvanced off never collapses the advanced
            // options here.
            if (_onboardingOperationsVM.IsSignInAdvanced)
            {
                IsAdvanced = true;
            }
        }

        private void GoToDocumentation()
        {
            // Opens the sign-in help page built from the URL helper's format.
            _appLauncherService.LaunchProcess(UrlHelper.GetHelpUrl(UrlDefinitions.FirstRunSignInHelpUrlFormat));
        }
    }
}
