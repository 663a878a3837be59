using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Validation;

namespace UiPath.Studio.Shared.ViewModels
{
    /// <summary>
    /// Base of the dialogs' view models: OK closes the dialog with a true result once the view model is
    /// valid, Cancel with a false one.
    /// </summary>
    public abstract class DialogViewModelBase : NotifyDataErrorInfoImpl, UiPath.Studio.Contracts.Desktop.IDialogResult
    {
        protected readonly ICommandFactory _commandFactory;
        private bool? _dialogResult;
        private string _title;
        private string _okCommandTooltip;
        private string _okCommandCaption;

        protected DialogViewModelBase(ICommandFactory commandFactory)
        {
            _commandFactory = commandFactory;
            OkCommand = commandFactory.CreateCommand<object>(OkCommand_Execute, OkCommand_CanExecute);
            CancelCommand = commandFactory.CreateCommand<object>(CancelCommand_Execute);
            OkCommandAsync = commandFactory.CreateTaskCommand(() => OkCommand_ExecuteAsync(null), () => OkCommand_CanExecute(null));
        }

        /// <summary>OK for dialogs whose confirmation does work first (see <see cref="OkCommand_ExecuteAsync"/>).</summary>
        public TaskCommand OkCommandAsync { get; }

        public Command<object> OkCommand { get; }

        public Command<object> CancelCommand { get; }

        /// <summary>Null while the dialog is open; true once it is closed by OK, false by Cancel.</summary>
        public bool? DialogResult
        {
            get => _dialogResult;
            set => SetIfChanged(value, ref _dialogResult);
        }

        public string Title
        {
            get => _title;
            set => SetIfChanged(value, ref _title);
        }

        /// <summary>Why OK is disabled, set by the view model's checks.</summary>
        public string OkCommandTooltip
        {
            get => _okCommandTooltip;
            set => SetIfChanged(value, ref _okCommandTooltip);
        }

        /// <summary>The text of the OK button; null keeps the view's own.</summary>
        public string OkCommandCaption
        {
            get => _okCommandCaption;
            set => SetIfChanged(value, ref _okCommandCaption);
        }

        /// <summary>Called once the dialog's window is closed, with its result (null when closed otherwise).</summary>
        public void OnClosing(bool? dialogResult) => OnClosingInternal(dialogResult);

        protected virtual void OnClosingInternal(bool? dialogResult)
        {
        }

        /// <summary>Asks the OK button again whether it can run.</summary>
        protected void InvalidateOkCommand()
        {
            OkCommandTooltip = null;
            OkCommand?.RaiseCanExecuteChanged();
        }

        protected virtual bool OkCommand_CanExecute(object parameter) => true;

        protected virtual void OkCommand_Execute(object parameter) => DialogResult = true;

        /// <summary>Closes the dialog with the result.</summary>
        protected void RequestClose(bool? dialogResult) => DialogResult = dialogResult;

        /// <summary>Closes the dialog as OK does; an override does its work first and returns whether it confirmed.</summary>
        protected virtual Task<bool> OkCommand_ExecuteAsync(object parameter)
        {
            OkCommand_Execute(parameter);
            return Task.FromResult(true);
        }

        protected virtual void CancelCommand_Execute(object parameter) => DialogResult = false;

        protected override void RaiseCommandsCanExecuteChanged() => OkCommand?.RaiseCanExecuteChanged();
    }
}
