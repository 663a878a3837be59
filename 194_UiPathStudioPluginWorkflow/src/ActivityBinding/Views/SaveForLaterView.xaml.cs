/*
 * Code-behind for the binding-name dialog: it saves through the view model's SaveCommand only
 * while OK is enabled. It lets the Enter key in the name box act as the OK button.
 */
using System.Windows;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.Workflow.ActivityBinding.Views
{
    public partial class SaveForLaterView : BaseWindow
    {
        public SaveForLaterView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (OKButton.IsEnabled)
            {
                var viewModel = DataContext as BindingNameBaseViewModel;
                viewModel.SaveCommand.Execute(null);
            }

            // The window closes whether or not the save ran.
            Close();
        }

        private void BindingNameTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (OKButton.IsEnabled)
                {
                    // Enter runs the button's command and then raises its Click event, so Click
                    // handlers run as if the button had been pressed.
                    OKButton.Command.Execute(null);
                    OKButton.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                }
            }
        }
    }
}
