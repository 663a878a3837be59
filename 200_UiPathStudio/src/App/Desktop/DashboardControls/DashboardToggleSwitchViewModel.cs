using System.Windows.Input;
using System.Windows.Media;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.App.Desktop.DashboardControls
{
    /// <summary>
    /// A toggle switch of a settings page: its texts and icon, the command run when the page shows it
    /// (with the switch as parameter) and the one run with the new state when the user flips it.
    /// </summary>
    public class DashboardToggleSwitchViewModel : NotifyPropertyChangedImpl
    {
        private bool _isChecked;
        private bool _isEnabled;
        private bool _isVisible = true;

        public string Label { get; set; }

        public string Description { get; set; }

        public string Tooltip { get; set; }

        /// <summary>True: each flip runs the change command at once; false: it runs when the page applies its changes.</summary>
        public bool AutoApplyChanges { get; set; } = true;

        private bool _hasPendingChange;

        public string CheckedText { get; set; }

        public string UncheckedText { get; set; }

        public ImageSource Icon { get; set; }

        public ICommand InitializeCommand { get; set; }

        public ICommand ChangeValueCommand { get; set; }

        /// <summary>Opens the documentation of the setting; null when it has none.</summary>
        public ICommand OpenDocumentationCommand { get; set; }

        /// <summary>Commits the page's context for a flip that needs it (false: the flip is refused); null when none is needed.</summary>
        public System.Func<System.Threading.Tasks.Task<bool>> CommitContextAsync { get; set; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetIfChanged(value, ref _isEnabled);
        }

        /// <summary>Whether the page shows the switch.</summary>
        public bool IsVisible
        {
            get => _isVisible;
            set => SetIfChanged(value, ref _isVisible);
        }

        /// <summary>Set by the page (no command runs); <see cref="Toggle"/> is the user's flip.</summary>
        public bool IsChecked
        {
            get => _isChecked;
            set => SetIfChanged(value, ref _isChecked);
        }

        public void Initialize() => InitializeCommand?.Execute(this);

        /// <summary>Flips the switch and runs the change command with the new state.</summary>
        public void Toggle()
        {
            IsChecked = !IsChecked;
            if (AutoApplyChanges)
            {
                ChangeValueCommand?.Execute(IsChecked);
            }
            else
            {
                _hasPendingChange = !_hasPendingChange;
            }
        }

        /// <summary>Runs the change command for a flip that waited for the page to apply its changes.</summary>
        public void ApplyChanges()
        {
            if (_hasPendingChange)
            {
                _hasPendingChange = false;
                ChangeValueCommand?.Execute(IsChecked);
            }
        }
    }

    /// <summary>A toggle switch shown with its texts above it.</summary>
    public class DashboardVerticalToggleSwitchViewModel : DashboardToggleSwitchViewModel
    {
    }
}
