/*
 * Keeps one step view model per RibbonToolbarStep and makes at most one of them active, switching
 * steps in response to wizard and execution manager events. The active step is wired to this
 * class's navigation, minimize, deactivate and dynamic island handlers. When a step stops being
 * active it is unwired, the island is re-enabled and its message hidden. No step is active until
 * Initialize activates Default. An execution-done event is remembered so that the next idle state
 * shows Feedback, and that flag clears when Feedback is left.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.ClipboardAI.Windows.Contracts;
using UiPath.Shared.Activities.Design.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Ribbon
{
    /// <summary>
    /// Represents a class that can manage toolbar steps.
    /// </summary>
    internal class RibbonToolbarViewModel : BaseFocusableWindowViewModel, IToolbarWindowViewModel
    {
        #region Fields

        private readonly IWizardManager _wizardManager;
        private readonly IExecutionManager _executionManager;
        private readonly IDispatcherService _dispatcherService;

        /// <summary>
        /// Keyed by each step's Type. A duplicate Type in the constructor's sequence makes
        /// Dictionary.Add throw, and SetActiveStep throws for any step missing from here.
        /// </summary>
        private readonly IDictionary<RibbonToolbarStep, IRibbonToolbarStepViewModel> _steps = new Dictionary<RibbonToolbarStep, IRibbonToolbarStepViewModel>();

        /// <summary>
        /// True while the wizard reports indicating. The first state change after indicating ends
        /// only clears this flag, instead of jumping to Progress.
        /// </summary>
        private bool _isIndicating;
        /// <summary>
        /// Set by ExecutionDone so the next idle state picks Feedback instead of Default. It is
        /// cleared when the Feedback step is deactivated.
        /// </summary>
        private bool _isExecutionDoneRequested;

        private IRibbonToolbarStepViewModel _activeToolbarStepViewModel;

        #endregion

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonToolbarViewModel"/>.
        /// </summary>
        /// <param name="steps">Step view models.</param>
        /// <param name="dynamicIslandViewModel">Dynamic island view model that can be shared with the steps.</param>
        /// <param name="wizardManager">Wizard manager that undergoes several toolbar steps.</param>
        /// <param name="executionManager">Execution manager that executes a process.</param>
        /// <param name="dispatcherService">Service that can be used to obtain the dispatcher.</param>
        /// <param name="driverService">Driver service that can be used to access the driver.</param>
        public RibbonToolbarViewModel(
            IEnumerable<IRibbonToolbarStepViewModel> steps, 
            IRibbonToolbarDynamicIslandViewModel dynamicIslandViewModel, 
            IWizardManager wizardManager, 
            IExecutionManager executionManager, 
            IDispatcherService dispatcherService,
            IDriverService driverService)
            : base(wizardManager, driverService)
        {
            foreach (var step in steps)
            {
                _steps.Add(step.Type, step);
            }

            DynamicIslandViewModel = dynamicIslandViewModel;
            _dispatcherService = dispatcherService;

            _wizardManager = wizardManager;
            _executionManager = executionManager;

            // One handler serves wizard state, selection status and execution state changes. It
            // ignores the sender and recomputes the step from _wizardManager's current state.
            _wizardManager.StateChanged += OnStateChanged;
            _wizardManager.SelectionStatusChanged += OnStateChanged;
            _wizardManager.ExecutionDone += OnExecutionDone;
            _executionManager.StateChanged += OnStateChanged;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Active <see cref="IRibbonToolbarStepViewModel"/>. Null if none set.
        /// </summary>
        public IRibbonToolbarStepViewModel ActiveToolbarStepViewModel
        {
            get => _activeToolbarStepViewModel; 
            private set
            {
                // The previous value is captured before SetIfChanged overwrites the field, so the
                // old step can be unwired. Assigning the same view model again changes nothing and
                // raises no activation.
                var oldValue = _activeToolbarStepViewModel;
                if (SetIfChanged(value, ref _activeToolbarStepViewModel, nameof(ActiveToolbarStepViewModel)))
                {
                    OnActiveStepViewModelChanged(oldValue, _activeToolbarStepViewModel);
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="RibbonToolbarDynamicIslandViewModel"/> that may be shared with the steps.
        /// </summary>
        public IRibbonToolbarDynamicIslandViewModel DynamicIslandViewModel { get; }

        /// <summary>
        /// Gets the Active <see cref="RibbonToolbarStep"/> otherwise <see cref="RibbonToolbarStep.None"/>.
        /// </summary>
        public RibbonToolbarStep ActiveToolbarStep => ActiveToolbarStepViewModel?.Type ?? RibbonToolbarStep.None;
        #endregion

        #region Methods

        /// <summary>
        /// Initializes the toolbar view model.
        /// </summary>
        public void Initialize()
        {
            // Sets the step directly, without Activate's same-step check or dispatcher call. It
            // throws if no Default step was supplied.
            SetActiveStep(RibbonToolbarStep.Default);
        }

        /// <inheritdoc />
        protected override void OnDispose()
        {
            // Detaches the same handlers attached in the constructor, so the managers no longer
            // call into this view model once it is disposed.
            _wizardManager.StateChanged -= OnStateChanged;
            _wizardManager.SelectionStatusChanged -= OnStateChanged;
            _wizardManager.ExecutionDone -= OnExecutionDone;
            _executionManager.StateChanged -= OnStateChanged;

            // The island is disposed only when its implementation is IDisposable, since the
            // interface does not require it.
            if (DynamicIslandViewModel is IDisposable disposableDynamicIslandViewModel)
            {
                disposableDynamicIslandViewModel.Dispose();
            }

            foreach (var stepViewModel in _steps.Values)
            {
                stepViewModel.Dispose();
            }

            base.OnDispose();
        }

        private void Activate(RibbonToolbarStep step)
        {
            // Skipping an unchanged step avoids a dispatcher call; this check runs on the calling
            // thread.
            if (ActiveToolbarStep == step)
            {
                return;
            }

            // Changing the active step raises property changes and wires and unwires step events,
            // so it runs through the dispatcher whichever thread raised the triggering event.
            _dispatcherService.Invoke(() =>
            {
                SetActiveStep(step);
            });
        }

        private void SetActiveStep(RibbonToolbarStep step)
        {
            if (!_steps.TryGetValue(step, out var viewModel))
            {
                throw new ArgumentOutOfRangeException(nameof(step), step, $"{step} could not be found in the provided steps.");
            }

            ActiveToolbarStepViewModel = viewModel;
        }

        private RibbonToolbarStep GetIdleStepToActivate()
        {
            // For example, ExecutionDone followed by an idle state chooses Feedback. Leaving
            // Feedback resets the flag, so later idle states choose Default.
            return _isExecutionDoneRequested ? RibbonToolbarStep.Feedback : RibbonToolbarStep.Default;
        }

        private bool TryGetToolbarWindow(out IToolbarWindow window)
        {
            // Window comes from the base class. A null window, or one that is not an
            // IToolbarWindow, yields false.
            return (window = Window as IToolbarWindow) != null;
        }
        #endregion

        #region Event Handler

        private void OnActiveStepViewModelChanged(IRibbonToolbarStepViewModel oldViewModel, IRibbonToolbarStepViewModel newViewModel)
        {
            // The old step is unwired before the new one is wired, so only one step at a time
            // reaches these handlers. The old value is null on the first activation from
            // Initialize.
            if (oldViewModel != null)
            {
                OnStepDeactivated(oldViewModel);
            }

            if (newViewModel != null)
            {
                OnStepActivated(newViewModel);
            }
        }

        private void OnDeactivateRequested(object sender, EventArgs e)
        {
            // A step asking to deactivate returns the toolbar to Default; Activate ignores this
            // when Default is already active.
            Activate(RibbonToolbarStep.Default);
        }
        private void OnMinimizeRequested(object sender, EventArgs e)
        {
            if (!TryGetToolbarWindow(out var window))
            {
                return;
            }

            window.WindowState = WindowState.Minimized;
        }

        private void OnNavigationRequested(object sender, RibbonToolbarStep step)
        {
            Activate(step);
        }

        private void OnStepActivated(IRibbonToolbarStepViewModel viewModel)
        {
            viewModel.DeactivateRequested += OnDeactivateRequested;
            viewModel.MinimizeRequested += OnMinimizeRequested;
            viewModel.NavigateRequested += OnNavigationRequested;
            viewModel.DynamicIslandRequested += OnDynamicIslandRequested;
            viewModel.DynamicIslandHideRequested += OnDynamicIslandHideRequested;
            viewModel.DynamicIslandDisableRequested += OnDynamicIslandDisableRequested;
            viewModel.DynamicIslandEnableRequested += OnDynamicIslandEnableRequested;

            // Not awaited. The step's IsActive is set synchronously inside NotifyActivateAsync
            // before its OnActivateAsync runs, so its requests pass the IsActive checks straight
            // away.
            viewModel.NotifyActivateAsync();
        }

        private void OnStepDeactivated(IRibbonToolbarStepViewModel viewModel)
        {
            viewModel.DeactivateRequested -= OnDeactivateRequested;
            viewModel.MinimizeRequested -= OnMinimizeRequested;
            viewModel.NavigateRequested -= OnNavigationRequested;
            viewModel.DynamicIslandRequested -= OnDynamicIslandRequested;
            viewModel.DynamicIslandHideRequested -= OnDynamicIslandHideRequested;
            viewModel.DynamicIslandDisableRequested -= OnDynamicIslandDisableRequested;
            viewModel.DynamicIslandEnableRequested -= OnDynamicIslandEnableRequested;

            // Re-enables the island in case the outgoing step disabled it, so the next step starts
            // with it enabled.
            DynamicIslandViewModel.Enable();

            if (viewModel.Type == RibbonToolbarStep.Feedback)
            {
                // Leaving Feedback consumes the execution-done flag, so the next idle state goes
                // to Default.
                _isExecutionDoneRequested = false;
            }

            // Id 0 hides any current message, so the old step's message does not stay visible. The
            // step's deactivation task is not awaited.
            DynamicIslandViewModel.HideMessage();
            viewModel.NotifyDeactivateAsync();
        }

        private void OnDynamicIslandRequested(object sender, RibbonDynamicIslandRequestEventArgs e)
        {
            // The island's message id is passed back through the event args, so the step's
            // ShowMessage can return it to its caller.
            e.SetResult(DynamicIslandViewModel.ShowMessage(e.Requests));
        }

        private void OnDynamicIslandHideRequested(object sender, uint e)
        {
            // Hides only when e matches the island's current message id, or in every case when e
            // is 0.
            DynamicIslandViewModel.HideMessage(e);
        }

        private void OnDynamicIslandDisableRequested(object sender, EventArgs e)
        {
            DynamicIslandViewModel.Disable();
        }

        private void OnDynamicIslandEnableRequested(object sender, EventArgs e)
        {
            DynamicIslandViewModel.Enable();
        }

        private void OnExecutionDone(object sender, EventArgs e)
        {
            _isExecutionDoneRequested = true;
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            // Order matters. Idle comes first. While indicating, Default is forced and
            // _isIndicating is set. The first non-idle, non-indicating change afterwards only
            // clears the flag and keeps the current step. Any other non-idle change activates
            // Progress. For example, the sequence running, indicating, running, running gives
            // Progress, Default, Default, Progress.
            if (_wizardManager.State == WizardState.Idle)
            {
                Activate(GetIdleStepToActivate());
            }
            else if (_wizardManager.IsIndicating)
            {
                _isIndicating = true;
                Activate(RibbonToolbarStep.Default);
            }
            else if (_isIndicating && !_wizardManager.IsIndicating)
            {
                _isIndicating = false;
            }
            else
            {
                Activate(RibbonToolbarStep.Progress);
            }
        }
        #endregion
    }
}
