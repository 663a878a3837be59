using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Validation;

namespace UiPath.Studio.Shared.ViewModels
{
    /// <summary>
    /// Base of the dialogs' view models: OK closes the dialog with a true result once the view model is
    /// valid, Cancel with a false one.
    /// </summary>
    public abstract class DialogViewModelBase : NotifyDataErrorInfoImpl
    {
        protected readonly ICommandFactory _commandFactory;
        private bool? _dialogResult;

        protected DialogViewModelBase(ICommandFactory commandFactory)
        {
            _commandFactory = commandFactory;
            OkCommand = commandFactory.CreateCommand<object>(OkCommand_Execute, OkCommand_CanExecute);
            CancelCommand = commandFactory.CreateCommand<object>(CancelCommand_Execute);
        }

        public Command<object> OkCommand { get; }

        public Command<object> CancelCommand { get; }

        /// <summary>Null while the dialog is open; true once it is closed by OK, false by Cancel.</summary>
        public bool? DialogResult
        {
            get => _dialogResult;
            set => SetIfChanged(value, ref _dialogResult);
        }

        protected virtual bool OkCommand_CanExecute(object parameter) => true;

        protected virtual void OkCommand_Execute(object parameter) => DialogResult = true;

        protected virtual void CancelCommand_Execute(object parameter) => DialogResult = false;

        protected override void RaiseCommandsCanExecuteChanged() => OkCommand?.RaiseCanExecuteChanged();
    }
}
