using System.Windows.Input;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.ContextMenu
{
    /// <summary>
    /// Describes a menu entry: its label, tooltip, and the command it runs with its parameter.
    /// </summary>
    public class NestedMenuItem : ActionControlDescription
    {
        public string Label { get; set; }

        public string Tooltip { get; set; }

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }
    }
}
