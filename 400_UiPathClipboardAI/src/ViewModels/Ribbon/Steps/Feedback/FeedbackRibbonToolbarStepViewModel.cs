/*
 * Hosts the feedback sub-steps, keyed by their Type, and switches which one is active. Activate
 * looks the step up and sets ActiveStepViewModel through the dispatcher. The setter then unhooks
 * the old step's DeactivateRequested and NavigateRequested events and hooks the new step's, so
 * only the active step can trigger navigation or deactivation. Whenever the toolbar step itself is
 * activated, it returns to the Default sub-step and shows a pasted-successfully message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Feedback;

internal class FeedbackRibbonToolbarStepViewModel : BaseRibbonToolbarStepViewModel
{
    private readonly IDictionary<FeedbackStep, IFeedbackStepViewModel> _steps =
        new Dictionary<FeedbackStep, IFeedbackStepViewModel>();

    private readonly IDispatcherService _dispatcherService;
    private readonly IUserSettingsProvider _userSettingsProvider;
    private IFeedbackStepViewModel _activeStepViewModel;

    public FeedbackRibbonToolbarStepViewModel(IEnumerable<IFeedbackStepViewModel> steps,
        IUserSettingsProvider userSettingsProvider, IDispatcherService dispatcherService)
    {
        _userSettingsProvider = userSettingsProvider;
        _dispatcherService = dispatcherService;

        foreach (IFeedbackStepViewModel step in steps)
        {
            // Dictionary.Add throws on a second step with the same Type, so each FeedbackStep
            // value may be supplied only once.
            _steps.Add(step.Type, step);
        }

        // The steps passed in must include a Default step, otherwise Activate throws
        // ArgumentOutOfRangeException from the constructor.
        Activate(FeedbackStep.Default);
    }

    public IFeedbackStepViewModel ActiveStepViewModel
    {
        get => _activeStepViewModel;
        private set
        {
            // The old value is captured first because SetIfChanged overwrites the field before the
            // change handler runs.
            IFeedbackStepViewModel activeStepViewModel = _activeStepViewModel;
            // The handlers run only when the value actually changes, so reassigning the same step
            // does not hook its events a second time.
            if (SetIfChanged(value, ref _activeStepViewModel))
            {
                OnActiveStepViewModelChanged(activeStepViewModel, _activeStepViewModel);
            }
        }
    }

    private FeedbackStep? ActiveStep => ActiveStepViewModel?.Type;

    public override RibbonToolbarStep Type => RibbonToolbarStep.Feedback;

    protected override Task OnActivateAsync()
    {
        // Switching sub-steps calls HideMessage, so the switch is requested before the success
        // message is shown.
        Activate(FeedbackStep.Default);
        ShowMessage(new RibbonDynamicIslandRequest
        {
            IconType = RibbonDynamicIslandIcon.Success,
            Message = Properties.UiPath_ClipboardAI.PastedSuccessfully
        });
        return base.OnActivateAsync();
    }

    protected override async Task OnDeactivateAsync()
    {
        await ActiveStepViewModel.NotifyDeactivateAsync();
        await base.OnDeactivateAsync();
    }

    protected override Task OnEnsureVisibilityRequested()
    {
        Deactivate();
        return base.OnEnsureVisibilityRequested();
    }

    protected override void OnDispose()
    {
        base.OnDispose();
        // Every registered step is disposed, not only the active one.
        foreach (IFeedbackStepViewModel step in _steps.Values)
        {
            step.Dispose();
        }
    }

    private void Activate(FeedbackStep step)
    {
        // Assigning the same step again would not change the property and would not notify it, so
        // the active step is notified directly instead.
        if (ActiveStep == step)
        {
            ActiveStepViewModel.NotifyActivateAsync();
            return;
        }

        if (!_steps.TryGetValue(step, out IFeedbackStepViewModel feedbackSubStepViewModel))
        {
            throw new ArgumentOutOfRangeException(nameof(step), step,
                $"{step} could not be found in the provided feedback sub steps.");
        }

        // The property assignment, and with it the event hooking and step notifications, goes
        // through the dispatcher service.
        _dispatcherService.Invoke(() => ActiveStepViewModel = feedbackSubStepViewModel);
    }

    private void OnActiveStepViewModelChanged(IFeedbackStepViewModel oldViewModel,
        IFeedbackStepViewModel newViewModel)
    {
        if (oldViewModel != null)
        {
            OnStepDeactivated(oldViewModel);
        }

        if (newViewModel != null)
        {
            OnStepActivated(newViewModel);
        }
    }

    private void OnStepActivated(IFeedbackStepViewModel viewModel)
    {
        viewModel.DeactivateRequested += OnDeactivateRequested;
        viewModel.NavigateRequested += OnChangeStepRequested;
        HideMessage();
        viewModel.NotifyActivateAsync();
    }

    private void OnStepDeactivated(IFeedbackStepViewModel viewModel)
    {
        viewModel.DeactivateRequested -= OnDeactivateRequested;
        viewModel.NavigateRequested -= OnChangeStepRequested;
        viewModel.NotifyDeactivateAsync();
    }

    private void OnDeactivateRequested(object sender, EventArgs e)
    {
        // The window is minimized before deactivation only when the user setting
        // AutohideAfterPaste is on; the step is deactivated in both cases.
        if (_userSettingsProvider.UserSettings.AutohideAfterPaste)
        {
            Minimize();
        }

        Deactivate();
    }

    private void OnChangeStepRequested(object sender, FeedbackStep feedbackStep)
    {
        Activate(feedbackStep);
    }
}
