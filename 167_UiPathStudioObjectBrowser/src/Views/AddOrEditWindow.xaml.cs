/*
 * Code-behind for a wizard window that adds or edits an object. On load it gives an
 * EditObjectViewModelBase DataContext the window's native handle, it maps the wizard's finish and
 * cancel to DialogResult, and once content has rendered it lets the height follow the content.
 */
using System;
using System.Windows;
using ActiproSoftware.Windows.Controls.Wizard;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.ObjectBrowser.ViewModels;

namespace UiPath.Studio.ObjectBrowser.Views
{
    /// <summary>
    /// Interaction logic for AddOrEditWindow.xaml
    /// </summary>
    public partial class AddOrEditWindow : BaseWindow
    {
        public AddOrEditWindow()
        {
            InitializeComponent();

            Loaded += AddOrEditWindow_Loaded;
        }

        /// <summary>
        /// The handle is read on Loaded because WindowInteropHelper.Handle stays zero until the
        /// native window exists; any DataContext of another type is ignored.
        /// </summary>
        private void AddOrEditWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as EditObjectViewModelBase;
            if (vm != null)
            {
                vm.WindowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            }
        }

        private void Wizard_Finish(object sender, RoutedEventArgs e)
        {
            // In a window shown with ShowDialog, setting DialogResult closes it, and ShowDialog
            // returns true here and false on cancel.
            DialogResult = true;
        }

        private void Wizard_Cancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // After the first render only the height tracks the content, so the width stays as
            // first laid out.
            SizeToContent = SizeToContent.Height;
        }
    }
}
