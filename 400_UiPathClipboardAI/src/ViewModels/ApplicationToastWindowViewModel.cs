using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.ClipboardAI.Windows.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Design.Contracts;
using UiPath.Shared.Recorder.Design.Extensions;
using UiPath.UIAutomationNext.Activities.Design.Services;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Extensions;

namespace UiPath.ClipboardAI.ViewModels
{
    /// <summary>
    /// View model for the application toast window
    /// </summary>
    internal class ApplicationToastWindowViewModel : BaseViewModel, IApplicationToastWindowViewModel
    {
        private readonly IWin32Service _win32Service;
        private readonly UiPath.Shared.Recorder.Services.Contracts.IWin32Service _sharedWin32Service;
        private readonly IDispatcherService _dispatcherService;
        private readonly UiPath.Semantic.Activities.Services.Contracts.IWindowAttachService _attachNodeService;
        private string _message;
        private string _currentAction;
        private string[] _actions;
        private bool _hasSpinner;
        private bool _hasDownArrow;
        private ICommand _cancelCommand;

        /// <summary>
        /// The parameterless path is the only one that resolves the shared Win32 service; the
        /// injecting constructor leaves it null, so the tool-window style is skipped there.
        /// </summary>
        public ApplicationToastWindowViewModel()
            : this(ServiceResolver.Get<UiPath.Semantic.Activities.Services.Contracts.IWindowAttachService>(),
                  ServiceResolver.Get<IWin32Service>(),
                  ServiceResolver.Get<IDispatcherService>())
        {
            _sharedWin32Service = ServiceResolver.Get<UiPath.Shared.Recorder.Services.Contracts.IWin32Service>();
        }

        public ApplicationToastWindowViewModel(UiPath.Semantic.Activities.Services.Contracts.IWindowAttachService attachNodeService, IWin32Service win32Service, IDispatcherService dispatcherService)
        {
            _attachNodeService = attachNodeService;
            _win32Service = win32Service;
            _dispatcherService = dispatcherService;
        }

        #region Properties

        /// <summary>
        /// The client window wrapper
        /// </summary>
        public UiPath.Shared.Recorder.Design.Windows.Contracts.IWindow Window { get; set; }

        /// <summary>
        /// Gets the current action value
        /// </summary>
        public string CurrentAction
        {
            get => _currentAction;
            private set => SetIfChanged(value, ref _currentAction);
        }

        /// <summary>
        /// The message that is shown by the window
        /// </summary>
        public string Message
        {
            get => _message;
            protected set => SetIfChanged(value, ref _message);
        }

        /// <summary>
        /// The cancel command that is executed when the Close button is pressed
        /// </summary>
        public ICommand CancelCommand
        {
            get => _cancelCommand;
            protected set
            {
                if (SetIfChanged(value, ref _cancelCommand))
                {
                    OnPropertyChanged(nameof(IsCancelable));
                }
            }
        }

        /// <summary>
        /// Gets the value indicating whether spinner should be shown
        /// </summary>
        public bool HasSpinner
        {
            get => _hasSpinner;
            protected set => SetIfChanged(value, ref _hasSpinner);
        }

        /// <summary>
        /// Gets the value indicating whether the down arrow should be shown
        /// </summary>
        public bool HasDownArrow
        {
            get => _hasDownArrow;
            protected set => SetIfChanged(value, ref _hasDownArrow);
        }

        /// <summary>
        /// Gets the value indicating whether cancel command is set
        /// </summary>
        public bool IsCancelable => CancelCommand != null;

        #endregion

        #region Methods

        public virtual void HandleMouseLeave()
        {
        }

        /// <summary>
        /// Escape is consumed only when a cancel command exists; otherwise it returns false so the
        /// key can be handled elsewhere.
        /// </summary>
        public bool HandleKey(System.Windows.Input.Key key)
        {
            if (key == System.Windows.Input.Key.Escape && IsCancelable)
            {
                CancelCommand.Execute(null);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows a message with specified properties
        /// </summary>
        /// <param name="request">The window properties</param>
        /// <returns>Returns true task if window successfully attached to target</returns>
        public virtual async Task<bool> ShowAsync(ShowApplicationToastRequest request)
        {
            if (Window == null)
            {
                return false;
            }

            if (request?.Target == null)
            {
                return false;
            }

            // Forcing the handle to exist lets the window be moved and styled before it is ever
            // shown.
            var handle = Window.EnsureHandle();

            // Move window out of visible screen
            _win32Service.SetWindowPosition(handle, new Point(-10000, -10000));

            // This check reads the actions and cancel command left by the previous request,
            // because they are assigned only below; on the first call both are still unset, so the
            // window gets the tool style.
            if (_actions.IsNullOrEmpty() && !IsCancelable)
            {
                // Set tool window style if no actions provided - toast window
                _sharedWin32Service?.AsToolWindow(handle, true);
            }

            Message = request.Message;
            _actions = request.Actions;
            // An explicit default action wins; otherwise the first action is used, and with no
            // actions the current action is null.
            CurrentAction = request.DefaultAction ?? request.Actions?.FirstOrDefault();
            HasSpinner = request.HasSpinner;
            HasDownArrow = request.HasDownArrow;
            // Replacing the command also raises IsCancelable, which ShowWindow reads to decide
            // whether to activate the window.
            CancelCommand = request.OnCancel != null ? new Command(request.OnCancel) : null;

            ShowWindow();

            // The attach runs off the UI thread; DoEvents before it lets the just-shown window
            // finish its pending UI work, and after it lets the attached position apply.
            return await Task.Run(async () =>
            {
                _dispatcherService.DoEvents();

                // Only element targets use weak attach with rectangle updates; any other target is
                // positioned without attaching.
                var mode = request.IsElementTarget ? UiPath.Semantic.Activities.Enums.AttachNodeMode.WeakAttachUpdateRectangle : UiPath.Semantic.Activities.Enums.AttachNodeMode.NeverAttach;

                if (!await _attachNodeService.AttachNodeAsync(handle, request.Target, null, mode))
                {
                    // A failed attach hides the window on the dispatcher thread, since Hide
                    // touches the window and this code runs on a pool thread.
                    await _dispatcherService.InvokeAsync(Hide);
                    return false;
                }

                _dispatcherService.DoEvents();

                return true;
            });
        }

        /// <summary>
        /// Hides the message
        /// </summary>
        public void Hide()
        {
            // Hiding an absent or already hidden window does nothing, so Hide may be called
            // repeatedly.
            if (!IsVisible())
            {
                return;
            }

            var handle = Window.EnsureHandle();
            if (handle != System.IntPtr.Zero)
            {
                // The window is moved off screen before hiding so that a later show does not flash
                // it at its old position before it is reattached.
                _win32Service.SetWindowPosition(handle, new Point(-10000, -10000));
            }

            HideWindow();
        }

        protected bool IsVisible() => Window is { IsVisible: true };

        private void ShowWindow()
        {
            Window.Topmost = true;

            Window.Show();

            // Only a cancelable toast takes focus, so that it can receive Escape; a plain toast
            // leaves focus with the target application.
            if (IsCancelable)
            {
                // Set focus to be able to receive sort of key commands
                Window.Activate();
            }
        }

        private void HideWindow()
        {
            Window.Topmost = false;
            Window.Hide();
        }

        #endregion
    }
}
