/*
 * Code-behind for the business toolbox view. It turns an Enter key press, a double click, or a
 * checked radio button into a call to ExecuteItem on the IInteractActiveItemViewModel held in
 * DataContext. The key and double-click paths share ProcessKeyAction, which acts only when the
 * tree's selected item is a BusinessActivityModel.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Grids;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.MVVM;
using UiPath.Studio.Contracts.MVVM.ViewModel;
using Key = System.Windows.Input.Key;
using UiPath.Studio.App.Desktop.Controls;

namespace UiPath.Studio.Plugin.Workflow.Toolbox.BusinessToolbox
{
    /// <summary>
    /// Interaction logic for BusinessToolboxControl.xaml
    /// </summary>
    public partial class BusinessToolboxControl : UserControl
#pragma warning restore 1591
    {
        public BusinessToolboxControl()
        {
            this.InitializeComponent();
        }

#pragma warning disable 1591
        public void FocusSearchTextBox()
#pragma warning restore 1591
        {
            this.SearchControl.FocusAndSelectTextBox();
        }

        private void CardsActionsList_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Handled is set only when an item was executed, so all other key releases are still
            // seen by other handlers.
            e.Handled = this.ProcessKeyAction(e.Key, this.GetActivityModelFromSelectedItem());
        }

        /// <summary>
        /// Returns true only for Return with both a BusinessActivityModel and a matching view model
        /// present; any other key, or a missing item or view model, returns false.
        /// </summary>
        private bool ProcessKeyAction(Key key, object param = null)
        {
            switch (key)
            {
                case Key.Return:
                    BusinessActivityModel activity = param as BusinessActivityModel;
                    IInteractActiveItemViewModel vm = this.DataContext as IInteractActiveItemViewModel;
                    if (activity != null && vm != null)
                    {
                        vm.ExecuteItem(activity, null);
                        return true;
                    }

                    break;
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Returns null when the tree is absent or its selection is not a BusinessActivityModel.
        /// </summary>
        private BusinessActivityModel GetActivityModelFromSelectedItem() => this.TreeListBox?.SelectedItem as BusinessActivityModel;

        private void CardsActionsTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click is handled the same way as pressing Enter on the selected item.
            e.Handled = this.ProcessKeyAction(Key.Return, this.GetActivityModelFromSelectedItem());
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as IInteractActiveItemViewModel;
            // The item passed is the radio button's DataContext, or null when the sender is not a
            // RadioButton.
            vm.ExecuteItem((sender as RadioButton)?.DataContext, null);
        }
    }
}
