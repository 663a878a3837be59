using System.Collections.ObjectModel;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.Browser.Interfaces;
using UiPath.Studio.App.Desktop.Browser.Models;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.App.Desktop.Browser.ViewModels
{
    /// <summary>
    /// A folder tree loaded from an items provider, with the folder the user selected.
    /// </summary>
    public class BrowserViewModel : NotifyPropertyChangedImpl
    {
        private TreeNodeViewModel<FolderItem> _selectedItem;

        public ObservableCollection<FolderViewModel> Folders { get; } = new ObservableCollection<FolderViewModel>();

        public TreeNodeViewModel<FolderItem> SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (SetIfChanged(value, ref _selectedItem))
                {
                    OnPropertyChanged(nameof(SelectedPath));
                }
            }
        }

        /// <summary>The path of the selected folder, null when none is selected.</summary>
        public string SelectedPath => SelectedItem?.Model?.Path;

        /// <summary>Replaces the tree with the provider's root folder and its subfolders.</summary>
        public async Task LoadAsync(IBrowserItemsProvider provider)
        {
            Folders.Clear();
            SelectedItem = null;
            var root = await provider.GetRootFolderAsync();
            if (root != null)
            {
                Folders.Add(new FolderViewModel(null, root) { IsExpanded = true });
            }
        }
    }
}
