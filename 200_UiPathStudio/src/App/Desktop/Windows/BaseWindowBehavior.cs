using System.Windows;
using System.Windows.Input;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.App.Desktop.Windows
{
    /// <summary>
    /// What a studio window does beyond a plain window; attached once, when the window is created.
    /// </summary>
    public class BaseWindowBehavior
    {
        protected Window Window { get; private set; }

        public virtual void Attach(Window window)
        {
            Window = window;
        }

        /// <summary>
        /// Asks the window's commands again whether they can run (the dialog's OK among them), after
        /// a change that the view model was not told of.
        /// </summary>
        public void InvalidateCommands()
        {
            (Window?.DataContext as DialogViewModelBase)?.OkCommand?.RaiseCanExecuteChanged();
            CommandManager.InvalidateRequerySuggested();
        }
    }

    /// <summary>
    /// A studio window with a behaviour of the given type.
    /// </summary>
    public class BaseWindow<TBehavior> : BaseWindow where TBehavior : BaseWindowBehavior, new()
    {
        public BaseWindow()
            : base(new TBehavior())
        {
        }

        public TBehavior Behavior => (TBehavior)_windowBehavior;
    }
}
