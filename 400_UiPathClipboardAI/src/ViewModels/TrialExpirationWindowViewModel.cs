/*
 * Backs the modal window shown about the trial allowance. The constructor reads the consumption
 * statistics and user info once to decide whether units remain and whether the user can log in. It
 * then builds only one of two localized messages: usage figures while in trial, or guidance once
 * the trial is used up. SignInCommand starts an OIDC login and closes the window when the login
 * finishes. Failures are handed to the exception service.
 */
using System;
using System.Threading;
using System.Windows.Input;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Auth;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Services;

namespace UiPath.ClipboardAI.ViewModels
{
    internal class TrialExpirationWindowViewModel : BaseWindowViewModel, IModalWindowViewModel
    {
        private readonly IOidcService _oidcService;
        private readonly IExceptionService _exceptionService;
        private bool _inTrial;
        private bool _isTopMost;

        /// <summary>
        /// Convenience constructor that resolves the OIDC service and the wizard manager from the
        /// service locator, then delegates to the full constructor.
        /// </summary>
        public TrialExpirationWindowViewModel(UserConsumptionStatistics consumptionStatistics,
            UserInfo userInfo,
            IExceptionService exceptionService) : this(consumptionStatistics, 
                userInfo,
                ServiceResolver.Get<IOidcService>(), 
                ServiceResolver.Instance.Get<IWizardManager>(),
                exceptionService)
        {
        }

        public TrialExpirationWindowViewModel(UserConsumptionStatistics consumptionStatistics,
            UserInfo userInfo,
            IOidcService oidcService,
            IWizardManager wizardManager,
            IExceptionService exceptionService
            ) : base(wizardManager)
        {
            _oidcService = oidcService;
            _exceptionService = exceptionService;

            InTrial = consumptionStatistics.HasUnitsLeft;
            // False only when user info exists and IsEmailVerified is explicitly false. A null
            // user or a null flag both allow login.
            CanLoginIn = userInfo?.IsEmailVerified != false;
            SignInCommand = new Command(Login);
            IsTopMost = true;

            // Exactly one of the two message properties is set, and the other stays null. The view
            // can bind both.
            if (InTrial)
            {
                TrialUsageMessage = GetTrialUsageMessage(consumptionStatistics, userInfo);
            }
            else
            {
                ContinueUsingGuidanceMessage = GetContinueUsingGuidanceMessage();
            }
        }

        public ICommand SignInCommand { get; }
        public bool InTrial
        {
            get => _inTrial;
            set => SetIfChanged(value, ref _inTrial);
        }

        public bool IsTopMost
        {
            get => _isTopMost;
            private set => SetIfChanged(value, ref _isTopMost);
        }

        public bool CanLoginIn { get; }
        public string TrialUsageMessage { get; }
        public string ContinueUsingGuidanceMessage { get; }

        public bool ShowDialog()
        {
            return ((IDialogWindow)Window).ShowDialog().GetValueOrDefault();
        }

        /// <summary>
        /// Async void, so no caller observes failures. Every exception from the login is caught
        /// here and passed to the exception service.
        /// </summary>
        private async void Login()
        {
            try
            {
                // The window stops being topmost before login starts, so windows opened during the
                // login are not kept behind it.
                IsTopMost = false;
                await _oidcService.LoginAsync(CancellationToken.None);

                // assume user wants to close
                Close();
            }
            catch (Exception ex)
            {
                _exceptionService.ProcessException(ex, true);
            }
        }

        // required to extract into UiPath_ClipboardAI.resx for localization
        #region WindowMessages

        private string GetContinueUsingGuidanceMessage()
        {
            // Picks the after-trial text: log in when allowed, otherwise verify the email.
            return CanLoginIn
                ? UiPath_ClipboardAI.ContinueUsingClipboardByLoggingIn
                : UiPath_ClipboardAI.ContinueUsingClipboardByVerifyingEmail;
        }

        private string GetTrialUsageMessage(UserConsumptionStatistics consumptionStatistics, UserInfo userInfo)
        {
            var actionText = CanLoginIn ? UiPath_ClipboardAI.Login : UiPath_ClipboardAI.VerifyEmail;
            // Remaining units are clamped at zero. For example, allocation 50 and usage 60 yields
            // 0, not -10. The format receives usage, allocation, remaining and the action text as
            // arguments 0 to 3.
            var remaining = Math.Max(0, consumptionStatistics.TrialAllocation - consumptionStatistics.TrialUsage);
            return string.Format(UiPath_ClipboardAI.UserConsumptionStatistics, consumptionStatistics.TrialUsage,
                consumptionStatistics.TrialAllocation, remaining, actionText);
        }

        #endregion
    }

}
