using System.Windows.Input;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.App.Desktop.DashboardControls
{
    /// <summary>
    /// A path box of a settings page: its texts, the path shown, the result of the last check, the
    /// command run when the page shows it (with the box as parameter), the one run with a path the
    /// user typed or chose and the one that opens the folder browser (titled <see cref="DialogTitle"/>).
    /// </summary>
    public class DashboardPathTextBoxViewModel : NotifyPropertyChangedImpl
    {
        private string _text;
        private bool _isEnabled;
        private ValidationResult _validationResult;

        public string Label { get; set; }

        public string Description { get; set; }

        public string Tooltip { get; set; }

        public string DialogTitle { get; set; }

        public ICommand InitializeCommand { get; set; }

        public ICommand Command { get; set; }

        public ICommand ShowPathCommand { get; set; }

        public string Text
        {
            get => _text;
            set => SetIfChanged(value, ref _text);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetIfChanged(value, ref _isEnabled);
        }

        public ValidationResult ValidationResult
        {
            get => _validationResult;
            set => SetIfChanged(value, ref _validationResult);
        }

        public void Initialize() => InitializeCommand?.Execute(this);
    }
}
