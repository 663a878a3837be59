using System.Windows.Input;
using System.Windows.Media;

namespace UiPath.Studio.App.Desktop.ContextMenu
{
    public interface IContextMenuItemViewModel
    {
        string Header { get; }

        string ToolTip { get; }

        ImageSource Icon { get; }

        ICommand Command { get; }

        object CommandParameter { get; }

        bool IsEnabled { get; }
    }
}
