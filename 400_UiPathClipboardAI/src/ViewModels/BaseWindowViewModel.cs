/*
 * Base for window view models that wrap an IWindow. The constructor builds the shared commands:
 * CloseCommand calls Close on the window, and HelpCommand passes its string parameter to the
 * wizard manager's OpenHelp. Window must be assigned before Show or Close is called.
 */
using System.Windows.Input;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.ClipboardAI.Windows.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels
{
    internal abstract class BaseWindowViewModel : BaseViewModel, IWindowViewModel
    {
        private readonly IWizardManager _wizardManager;
        private bool _isClosed;

        protected BaseWindowViewModel(IWizardManager wizardManager)
        {
            _wizardManager = wizardManager;
            CloseCommand = new Command(Close);
            HelpCommand = new Command<string>(wizardManager.OpenHelp);
        }

        #region Properties

        public ICommand HelpCommand { get; }

        /// <inheritdoc />
        public ICommand CloseCommand { get; }

        /// <inheritdoc />
        public IWindow Window { get; set; }

        /// <inheritdoc />
        public bool IsClosed
        {
            get => _isClosed;
            // Only a real change of value does anything. A change to true calls OnClosed once for
            // that transition; a change back to false resets the flag with no callback, so a later
            // close fires OnClosed again.
            set
            {
                if (_isClosed == value)
                {
                    return;
                }

                _isClosed = value;

                if (_isClosed)
                {
                    OnClosed();
                }
            }
        }

        /// <summary>
        /// Read from the wizard manager on every access; nothing here raises a change notification
        /// for it.
        /// </summary>
        public bool CanOpenHelp => _wizardManager.CanOpenHelp;

        #endregion

        #region Methods

        /// <summary>
        /// Opens the window and sets the focus
        /// </summary>
        public virtual void Show()
        {
            Window.Show();
            Window.Activate();
        }

        /// <summary>
        /// Closes the opened window
        /// </summary>
        public virtual void Close()
        {
            Window.Close();
        }

        protected virtual void OnClosed()
        {
            // The default implementation does nothing;
        }

        #endregion
    }
}
