/*
 * Holds two bindable lists of product view models, one for available products and one for
 * installed ones.
 */
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace WellaVan.UI.ViewModels
{
    public class ProductContainerViewModel : BindableBase
    {
        public ObservableCollection<ProductViewModel> _available;
        public ObservableCollection<ProductViewModel> _installed;

        public ObservableCollection<ProductViewModel> Available
        {
            get
            {
                return _available;
            }
            set
            {
                // Replacing the whole collection raises a change notification for the property;
                // adds and removes inside the collection are reported by ObservableCollection
                // itself.
                SetProperty(ref _available, value);
            }
        }
        public ObservableCollection<ProductViewModel> Installed
        {
            get
            {
                return _installed;
            }
            set
            {
                SetProperty(ref _installed, value);
            }
        }
    }
}
