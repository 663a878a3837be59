using System.Collections.ObjectModel;
using UiPath.Studio.App.Desktop.ContextMenu;

namespace UiPath.Studio.App.Desktop.StatusBar.ViewModels
{
    /// <summary>
    /// A status bar button that opens a menu of its items when clicked.
    /// </summary>
    public class StatusBarPopupButtonViewModel : StatusBarButtonViewModel
    {
        private ObservableCollection<IContextMenuItemViewModel> _menuItems;

        public ObservableCollection<IContextMenuItemViewModel> MenuItems
        {
            get => _menuItems;
            protected set => SetIfChanged(value, ref _menuItems);
        }
    }
}
