using System.Windows;

namespace UiPath.Studio.App.Desktop.ProjectItems.Views
{
    /// <summary>
    /// Asks for the line to move the code editor's caret to; its data context is an
    /// <see cref="Interfaces.IGoToLineDialogViewModel"/>.
    /// </summary>
    public partial class GoToLineDialog
    {
        public GoToLineDialog()
        {
            InitializeComponent();
        }

        private void GoToLineDialog_Loaded(object sender, RoutedEventArgs e)
        {
            LineNumberTextBox.Focus();
            LineNumberTextBox.SelectAll();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog as accepted.
            DialogResult = true;
        }
    }
}
