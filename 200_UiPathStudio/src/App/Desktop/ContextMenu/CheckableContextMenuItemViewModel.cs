using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.App.Desktop.ContextMenu
{
    /// <summary>
    /// A context menu entry that can show a check mark.
    /// </summary>
    public class CheckableContextMenuItemViewModel : ContextMenuItemViewModel
    {
        private bool _isCheckable;
        private bool _isChecked;

        public bool IsCheckable
        {
            get => _isCheckable;
            set => SetIfChanged(value, ref _isCheckable);
        }

        public bool IsChecked
        {
            get => _isChecked;
            set => SetIfChanged(value, ref _isChecked);
        }
    }

    /// <summary>
    /// A line between groups of context menu entries; it runs nothing.
    /// </summary>
    public class ContextMenuSeparatorViewModel : ContextMenuItemViewModel
    {
        public ContextMenuSeparatorViewModel()
        {
            IsEnabled = false;
        }
    }
}
