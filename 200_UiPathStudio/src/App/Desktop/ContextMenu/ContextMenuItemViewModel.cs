using System.Windows.Input;
using System.Windows.Media;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.ContextMenu
{
    public class ContextMenuItemViewModel : NotifyPropertyChangedImpl, IContextMenuItemViewModel
    {
        private string _header;
        private string _toolTip;
        private ImageSource _icon;
        private ICommand _command;
        private object _commandParameter;
        private bool _isEnabled = true;

        public ContextMenuItemViewModel()
        {
        }

        /// <summary>
        /// An item for the described action: its text (a menu item's label where it has one),
        /// tooltip, command and whether it is enabled.
        /// </summary>
        public ContextMenuItemViewModel(ActionControlDescription description)
        {
            Header = description.Text;
            IsEnabled = description.IsEnabled;
            if (description is NestedMenuItem menuItem)
            {
                Header = menuItem.Label ?? menuItem.Text;
                ToolTip = menuItem.Tooltip;
                Command = menuItem.Command;
                CommandParameter = menuItem.CommandParameter;
            }
        }

        public string Header
        {
            get => _header;
            set => SetIfChanged(value, ref _header);
        }

        public string ToolTip
        {
            get => _toolTip;
            set => SetIfChanged(value, ref _toolTip);
        }

        public ImageSource Icon
        {
            get => _icon;
            set => SetIfChanged(value, ref _icon);
        }

        public ICommand Command
        {
            get => _command;
            set => SetIfChanged(value, ref _command);
        }

        public object CommandParameter
        {
            get => _commandParameter;
            set => SetIfChanged(value, ref _commandParameter);
        }

        /// <summary>The entry that a double click on the item runs (shown in bold).</summary>
        public bool IsDefault { get; set; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetIfChanged(value, ref _isEnabled);
        }

        /// <summary>Whether the item is shown in the menu.</summary>
        public bool IsVisible { get; set; } = true;
    }
}
