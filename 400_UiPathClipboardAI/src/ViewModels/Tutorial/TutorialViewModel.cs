/*
 * Drives the step-by-step tutorial window. NextStepCommand walks the TutorialStep sequence, and
 * the visibility flags are derived from ranges of that enum. On the Welcome step a
 * marketing-consent checkbox is loaded asynchronously. Leaving Welcome by Next or Close stores the
 * choice and sends telemetry with the old and new values. Closing before the end first switches
 * the display to the Skip step through ShouldClose.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Services.Contracts;
using C = UiPath.Shared.Activities.Design.Command;

// disable "This async method lacks 'await' operators and will run synchronously."
#pragma warning disable 1998

namespace UiPath.ClipboardAI.ViewModels.Tutorial
{
    internal class TutorialViewModel : BaseWindowViewModel
    {
        private readonly bool _isIntegratedApp;
        private readonly IAccountConfigurationService _accountConfigurationService;
        private readonly ITelemetryService _telemetryService;
        private TutorialStep _step;
        private bool _showSkip;
        private bool _isCheckboxChecked;
        private bool _oldMarketingConsent;
        /// <summary>
        /// True while the consent value is being fetched. While it is set, the checkbox is not
        /// saved.
        /// </summary>
        private bool _isCheckboxLoading;

        public TutorialViewModel(IOperationModeService operationModeService, IWizardManager wizardManager,
            IAccountConfigurationService accountConfigurationService, ITelemetryService telemetryService) : base(wizardManager)
        {
            _isIntegratedApp = operationModeService.IsIntegrated;
            _accountConfigurationService = accountConfigurationService;
            _telemetryService = telemetryService;
            NextStepCommand = new C(OnNextStep);
            OpenVideoCommand = new C(OnOpenVideo);
            SetIsCheckboxChecked();
        }

        public ICommand NextStepCommand { get; }
        public ICommand OpenVideoCommand { get; }
        public ApplicationOverlayType Type => ApplicationOverlayType.Default;
        /// <summary>
        /// These flags compare steps with &lt; and &gt;=, so they depend on the declaration order
        /// of TutorialStep.
        /// </summary>
        public bool IsApplicationVisible => Step >= TutorialStep.OpenClipboardAi && Step < TutorialStep.ClickCopyWindow;
        public bool IsMapperVisible => Step >= TutorialStep.Google && Step <= TutorialStep.OpenFormSchema;
        public bool IsToolbarEnabled => Step == TutorialStep.ClickCopyWindow || Step == TutorialStep.ClickPaste;
        public bool IsToolbarVisible => Step >= TutorialStep.SeeToolbar && Step < TutorialStep.ClickCopyWindow;

        public bool IsComplete => Step == TutorialStep.Finish || Step == TutorialStep.Skip;
        public string TutorialWelcomeTitle => _isIntegratedApp ? UiPath_ClipboardAI.TutorialWelcomeTitleIntegrated : UiPath_ClipboardAI.TutorialWelcomeTitleStandalone;
        public bool IsCheckboxChecked
        {
            get => _isCheckboxChecked;
            set => SetIfChanged(value, ref _isCheckboxChecked);
        }
        public bool IsCheckboxLoading
        {
            get => _isCheckboxLoading;
            set => SetIfChanged(value, ref _isCheckboxLoading);
        }
        public TutorialStep Step
        {
            // While _showSkip is set, Skip is reported without touching _step. The real position
            // is kept.
            get => _showSkip ? TutorialStep.Skip : _step; 
            set
            {
                // Only a real change refreshes the derived flags and reloads the checkbox for the
                // new step.
                if (SetIfChanged(value, ref _step))
                {
                    OnPropertyChanged(nameof(IsApplicationVisible));
                    OnPropertyChanged(nameof(IsMapperVisible));
                    OnPropertyChanged(nameof(IsToolbarEnabled));
                    OnPropertyChanged(nameof(IsToolbarVisible));
                    SetIsCheckboxChecked();
                }
            } 
        }

        /// <summary>
        /// A first close attempt before completion sets _showSkip, shows the Skip step and refuses.
        /// Because Step then reports Skip, IsComplete holds and the next attempt is allowed and
        /// clears the flag.
        /// </summary>
        public bool ShouldClose()
        {
            if (IsComplete)
            {
                _showSkip = false;
                return true;
            }
            else
            {
                _showSkip = true;
                OnPropertyChanged(nameof(Step));
                return false;
            }
        }

        /// <summary>
        /// On the final or Skip step this closes the window. Otherwise it stores the consent first,
        /// which has effect only on Welcome, and then advances to the next enum value.
        /// </summary>
        public void OnNextStep()
        {
            if (IsComplete)
            {
                Close();
            }
            else
            {
                ProcessCheckbox();
                Step++;
            }
        }

        /// <summary>
        /// The consent is processed here as well, so closing from the Welcome step still saves it.
        /// </summary>
        public override void Close()
        {
            ProcessCheckbox();
            base.Close();
        }

        private void SetIsCheckboxChecked()
        {
            LoadIsCheckboxCheckedAsync().DoNotAwait();
        }

        /// <summary>
        /// Closes the tutorial before running HelpCommand. The help call is skipped when
        /// HelpCommand is null.
        /// </summary>
        private void OnOpenVideo()
        {
            Close(); // close the help window
            HelpCommand?.Execute(null); // trigger help since we want to see the video immediately
        }

        /// <summary>
        /// Saves only on Welcome and only after loading finished, so a value not yet fetched is
        /// never written. Both the save and the telemetry are fire-and-forget.
        /// </summary>
        private void ProcessCheckbox()
        {
            if (Step != TutorialStep.Welcome) return;
            if (IsCheckboxLoading) return;
            _accountConfigurationService.SetMarketingConsentAsync(IsCheckboxChecked).DoNotAwait();

            var telemetry = new { OldValue = _oldMarketingConsent, NewValue = IsCheckboxChecked };
            _telemetryService.SendTelemetryAsync(telemetry, "Marketing.Consent").DoNotAwait();
        }

        /// <summary>
        /// The checkbox resets to unchecked and the loading state is set before any await. Only the
        /// Welcome step fetches the stored consent, which also becomes the old value for telemetry.
        /// On other steps loading stays set.
        /// </summary>
        private async Task LoadIsCheckboxCheckedAsync()
        {
            IsCheckboxChecked = false;
            IsCheckboxLoading = true;

            if (Step == TutorialStep.Welcome)
            {
                var result = await _accountConfigurationService.GetMarketingConsentAsync();
                IsCheckboxChecked = _oldMarketingConsent= result;
                IsCheckboxLoading = false;
            }
        }
    }
}
