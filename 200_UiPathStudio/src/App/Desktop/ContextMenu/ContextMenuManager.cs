using System.Collections.Generic;
using System.Collections.ObjectModel;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.ContextMenu
{
    /// <summary>
    /// The items of a tree's context menu, rebuilt from the actions of the selected nodes each time
    /// the menu opens.
    /// </summary>
    public class ContextMenuManager
    {
        public ObservableCollection<IContextMenuItemViewModel> MenuItems { get; } = new ObservableCollection<IContextMenuItemViewModel>();

        public void Clear() => MenuItems.Clear();

        public void AddMenuActions(IEnumerable<ActionControlDescription> actions)
        {
            if (actions == null)
            {
                return;
            }

            foreach (var action in actions)
            {
                if (action != null)
                {
                    MenuItems.Add(new ContextMenuItemViewModel(action));
                }
            }
        }
    }
}
