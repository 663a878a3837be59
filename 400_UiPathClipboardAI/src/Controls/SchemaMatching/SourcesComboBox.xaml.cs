/*
 * Handles a searchable dropdown of source entries. When the search box loads, it takes focus with
 * the caret at the end of its text. A queried entry is chosen by a mouse press or Enter, and the
 * choice passes the entry's DropDownEntryViewModel to this control's
 * StructuredSourceEntryViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiPath.ClipboardAI.Themes.Apollo.Controls;
using UiPath.ClipboardAI.ViewModels;

namespace UiPath.ClipboardAI.Controls.SchemaMatching
{
    internal partial class SourcesComboBox : UserControl
    {
        public SourcesComboBox()
        {
            InitializeComponent();
        }

        private void OnSearchBoxLoaded(object sender, RoutedEventArgs e)
        {
            var searchBox = (TextBox)sender;
            searchBox.Focus();
            // A zero-length selection starting at the text length puts the caret after the text
            // rather than selecting it, for example at position 4 for "abcd".
            searchBox.Select(searchBox.Text.Length, 0);
        }

        private void OnQueriedEntryMouseDown(object sender, MouseButtonEventArgs e)
        {
            OnQueriedEntrySelected(sender, e);
        }

        private void OnQueriedEntryKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                OnQueriedEntrySelected(sender, e);
            }
        }

        private void OnQueriedEntrySelected(object sender, RoutedEventArgs e)
        {
            StructuredSourceEntryViewModel structuredSourceEntryViewModel =
                (StructuredSourceEntryViewModel)DataContext;
            // An entry whose DataContext has another type becomes null and is still passed to
            // AddQueriedEntry.
            DropDownEntryViewModel entryViewModel = ((DropDownEntryControl)sender).DataContext as
                DropDownEntryViewModel;
            structuredSourceEntryViewModel.AddQueriedEntry(entryViewModel);
            e.Handled = true;
        }
    }
}
