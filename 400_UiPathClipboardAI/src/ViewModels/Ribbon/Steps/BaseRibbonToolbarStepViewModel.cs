using System;
using System.Threading.Tasks;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps
{
    /// <summary>
    /// Represents a base class for implementing a view model for a <see cref="RibbonToolbarStep"/>.
    /// </summary>
    internal abstract class BaseRibbonToolbarStepViewModel : BaseViewModel, IRibbonToolbarStepViewModel
    {
        #region Events

        /// <inheritdoc />
        public event EventHandler DeactivateRequested;

        /// <inheritdoc />
        public event EventHandler MinimizeRequested;

        /// <inheritdoc />
        public event EventHandler<RibbonToolbarStep> NavigateRequested;

        /// <inheritdoc />
        public event EventHandler<RibbonDynamicIslandRequestEventArgs> DynamicIslandRequested;

        /// <inheritdoc />
        public event EventHandler<uint> DynamicIslandHideRequested;

        /// <inheritdoc />
        public event EventHandler DynamicIslandDisableRequested;

        /// <inheritdoc />
        public event EventHandler DynamicIslandEnableRequested;
        #endregion

        #region Properties

        /// <summary>
        /// If True this view model is active.
        /// </summary>
        public bool IsActive { get; private set; }

        /// <inheritdoc />
        public abstract RibbonToolbarStep Type { get; }
        #endregion

        #region Methods

        /// <inheritdoc />
        public Task NotifyActivateAsync()
        {
            // Set before OnActivateAsync so the step may raise requests during activation.
            IsActive = true;
            return OnActivateAsync();
        }

        /// <inheritdoc />
        public async Task NotifyDeactivateAsync()
        {
            // Cleared after OnDeactivateAsync so the step may still hide messages or navigate
            // while deactivating.
            await OnDeactivateAsync();
            IsActive = false;
        }

        /// <inheritdoc />
        public Task NotifyEnsureVisibilityRequestedAsync()
        {
            return OnEnsureVisibilityRequested();
        }

        /// <summary>
        /// Raises the <see cref="DeactivateRequested"/> event.
        /// </summary>
        protected void Deactivate()
        {
            // Inactive steps are detached from the toolbar, so their requests are dropped here
            // rather than raised.
            if (!IsActive)
            {
                return;
            }

            DeactivateRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="MinimizeRequested"/> event.
        /// </summary>
        protected virtual void Minimize()
        {
            if (!IsActive)
            {
                return;
            }

            MinimizeRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="NavigateRequested"/> event.
        /// </summary>
        /// <param name="step">Requested step.</param>
        protected void Navigate(RibbonToolbarStep step)
        {
            if (!IsActive)
            {
                return;
            }

            NavigateRequested?.Invoke(this, step);
        }

        /// <summary>
        /// Raises the <see cref="DynamicIslandDisableRequested"/> event.
        /// </summary>
        protected void DisableDynamicIsland() 
        {
            if (!IsActive)
            {
                return;
            }

            DynamicIslandDisableRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="DynamicIslandEnableRequested"/> event.
        /// </summary>
        protected void EnableDynamicIsland() 
        {
            if (!IsActive)
            {
                return;
            }

            DynamicIslandEnableRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="DynamicIslandRequested"/> event.
        /// </summary>
        /// <param name="request">Request to be dispatched.</param>
        /// <returns>Id of the shown messages.</returns>
        protected virtual uint ShowMessage(RibbonDynamicIslandRequest request)
        {
            return ShowMessage(new RibbonDynamicIslandRequest[] { request });
        }

        /// <summary>
        /// Raises the <see cref="DynamicIslandRequested"/> event.
        /// </summary>
        /// <param name="requests">Requests to be dispatched.</param>
        /// <returns>Id of the shown messages.</returns>
        protected virtual uint ShowMessage(RibbonDynamicIslandRequest[] requests)
        {
            if (!IsActive)
            {
                // 0 signals that nothing was shown, matching the id HideMessage treats as any
                // message.
                return 0u;
            }

            // Null or empty requests are a caller error for an active step, while the island
            // itself would just return 0.
            if (requests.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(requests));
            }

            var args = new RibbonDynamicIslandRequestEventArgs(requests);
            DynamicIslandRequested?.Invoke(this, args);

            // If nothing handles the event, the result is whatever the args hold by default.
            return args.GetResult();
        }

        /// <summary>
        /// Raises the <see cref="DynamicIslandHideRequested"/> event.
        /// </summary>
        /// <param name="id">Id of the dynamic island messages to hide or 0 for any.</param>
        protected virtual void HideMessage(uint id = 0)
        {
            if (!IsActive)
            {
                return;
            }

            // Passing 0 hides any current message, including one shown by another step.
            DynamicIslandHideRequested?.Invoke(this, id);
        }

        /// <summary>
        /// Occurs when the view model is activated.
        /// </summary>
        protected virtual Task OnActivateAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Occurs when the view model is deactivated.
        /// </summary>
        protected virtual Task OnDeactivateAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Occurs when visibility is requested.
        /// </summary>
        protected virtual Task OnEnsureVisibilityRequested()
        {
            return Task.CompletedTask;
        }
        #endregion
    }
}
