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
            window.DataContextChanged += (_, e) =>
            {
                if (e.OldValue is DialogViewModelBase oldDialog)
                {
                    oldDialog.PropertyChanged -= Dialog_PropertyChanged;
                }

                if (e.NewValue is DialogViewModelBase newDialog)
                {
                    newDialog.PropertyChanged += Dialog_PropertyChanged;
                }
            };
        }

        /// <summary>
        /// Called when the dialog's view model gets its result: closes the window with it.
        /// </summary>
        protected virtual void Vm_OnClose(object sender, bool? dialogResult)
        {
            if (dialogResult.HasValue && Window != null && Window.IsVisible)
            {
                Window.DialogResult = dialogResult;
            }
        }

        private void Dialog_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DialogViewModelBase.DialogResult) && sender is DialogViewModelBase dialog && dialog.DialogResult.HasValue)
            {
                Vm_OnClose(sender, dialog.DialogResult);
            }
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
