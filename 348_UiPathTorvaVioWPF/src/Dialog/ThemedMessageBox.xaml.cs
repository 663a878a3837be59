/*
 * Code-behind for the themed message box window: the constructor that takes a view model sets it
 * as the DataContext, and the button handlers set DialogResult and close.
 */
using System.Windows;

namespace UiPath.TorvaVio.WPF.Dialog
{
    /// <summary>
    /// Interaction logic for ThemedMessageBox.xaml
    /// </summary>
    internal partial class ThemedMessageBox : Window
    {
        public ThemedMessageBox()
        {
            InitializeComponent();
        }

        public ThemedMessageBox(ThemedMessageBoxViewModel tmbvm)
            : this()
        {
            DataContext = tmbvm;
        }

        /// <summary>
        /// Yes and OK both report true and No reports false; ThemedDialogService.ShowDialog reads
        /// this value back from ShowDialog.
        /// </summary>
        private void ButtonYesClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void ButtonNoClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ButtonOKClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
