/*
 * Code-behind for the resources panel that copies a resource's name to the clipboard. Two command
 * bindings each resolve a leaf view model, one from the tree-list view's selection and one from a
 * menu item's data context. Both hand it to a shared helper, which ignores anything that is not a
 * leaf or has no name.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Grids;
using UiPath.Studio.App.Desktop.Wrappers;
using UiPath.Studio.Orchestrator.Common.ViewModels;

namespace UiPath.Studio.Orchestrator.Cloud.Views
{
    [ExcludeFromCodeCoverage]
    internal partial class ResourcesPanel : UserControl
    {
        public ResourcesPanel()
        {
            InitializeComponent();
        }

        private void TreeListViewCopyCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var view = sender as TreeListView;
            // A selected node, or no selection, becomes null through the as-cast, and the helper
            // then does nothing.
            var selectedItem = view?.SelectedItem as ITreeLeafViewModel;
            CopyResourceToClipboard(selectedItem);
        }

        private void MenuItemCopyCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            CopyResourceToClipboard(menuItem.DataContext as ITreeLeafViewModel);
        }

        private void CopyCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy is always enabled. Items that cannot be copied are filtered out when the
            // command runs, not by disabling it.
            e.CanExecute = true;
        }

        private void CopyResourceToClipboard(ITreeLeafViewModel resource)
        {
            // A null resource and an empty name both end here, so the clipboard is left untouched
            // in either case.
            if (string.IsNullOrEmpty(resource?.Name))
            {
                return;
            }

            RetriableClipboard.SetText(resource.Name);
        }
    }
}
