/*
 * Code-behind for a wizard dialog that hands its native window handle to an AddToLibraryViewModel
 * once loaded, and ends the dialog by setting DialogResult. Finishing, or pressing Return when
 * allowed, calls Save and returns true. Cancelling calls Cancel and returns false. Each handler
 * reads the view model from DataContext and skips the view-model call when DataContext is not that
 * type, though Finish and Cancel still close the dialog.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.ObjectBrowser.ViewModels;

namespace UiPath.Studio.ObjectBrowser.Views
{
    /// <summary>
    /// Interaction logic for AddToLibraryView.xaml
    /// </summary>
    public partial class AddToLibraryView : BaseWindow
    {
        public AddToLibraryView()
        {
            InitializeComponent();
            this.Loaded += AddToLibraryView_Loaded;
        }

        private void AddToLibraryView_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as AddToLibraryViewModel;
            if (viewModel != null)
            {
                // The handle is read in Loaded rather than in the constructor, because
                // WindowInteropHelper reports a zero handle until the native window exists.
                viewModel.WindowHandle = new WindowInteropHelper(this).Handle;
            }
        }

        private void Wizard_Finish(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as AddToLibraryViewModel;
            if (viewModel != null)
            {
                viewModel.Save();
            }
            DialogResult = true;
        }

        private void Wizard_Cancel(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as AddToLibraryViewModel;
            if (viewModel != null)
            {
                viewModel.Cancel();
            }

            DialogResult = false;
        }

        private void BaseWindow_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;

            var viewModel = DataContext as AddToLibraryViewModel;
            // Return does nothing while finishing is disabled, so the key cannot skip the wizard's
            // own enablement.
            if (viewModel == null || !viewModel.FinishEnabled)
                return;

            // Inside objectExplorer, Return only finishes when it was pressed on a tree list item.
            // Return from any other element within that control is ignored.
            if (e.Source == objectExplorer && !(e.OriginalSource is ActiproSoftware.Windows.Controls.Grids.TreeListBoxItem))
                return;
            
            viewModel.Save();
            DialogResult = true;
        }
    }
}
