using UiPath.Studio.Contracts.Desktop;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace UiPath.Studio.Shell.Onboarding.Views
{
    /// <summary>
    /// Interaction logic for SignInView.xaml
    /// </summary>
    public partial class SignInView : System.Windows.Controls.UserControl, IPageControl
    {
        public SignInView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The toggle is flipped by hand on mouse-up, so its own click handling should not also
        /// fire, or the expander would flip twice.
        /// </summary>
        private void ToggleButton_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExpanderToggleButton.IsChecked = !ExpanderToggleButton.IsChecked;
            e.Handled = true;
            
            // Solve issue: When using Keyboard to expand the ConnectionInfo and hitting Tab do not focus on the TextBox
            System.Windows.Input.Keyboard.ClearFocus();

            if (ExpanderToggleButton.IsChecked == true)
            {
                System.Windows.Input.Keyboard.Focus(OrchestratorUrlKeyTextBox);
            }
        }


        // Position the caret at the end of the text 
        private void OrchestratorUrlKeyTextBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (OrchestratorUrlKeyTextBox.Text != null)
            {
                OrchestratorUrlKeyTextBox.CaretIndex = OrchestratorUrlKeyTextBox.Text.Length;
            }
        }

        /// <summary>
        /// Enter in the key box submits the form: focus moves to the sign-in button first, then its
        /// command runs with a null parameter.
        /// </summary>
        private void OrchestratorUrlKeyTextBox_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Moving focus first lets the text box lose focus before the command reads its
                // value.
                SignInButton.Focus();
                SignInButton.Command.Execute(null);
            }
        }
    }
}
