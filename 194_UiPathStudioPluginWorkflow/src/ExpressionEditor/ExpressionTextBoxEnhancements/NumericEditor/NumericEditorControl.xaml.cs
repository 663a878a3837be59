/*
 * Code-behind for the numeric text box; it blocks typed or pasted input that the bound view
 * model's validator would reject. Each handler works out the text that would result from the
 * change and checks it with ContainsOnlyValidSymbols. Spaces are blocked outright, and paste is
 * always replaced by the control's own handling.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.NumericEditor
{
    public partial class NumericEditorControl : UserControl
    {
        /// <summary>
        /// Null when the DataContext is not a numeric editor view model.
        /// </summary>
        private INumberValidatorService NumberValidatorService => (DataContext as NumericEditorViewModelBaseClass)?.ValidatorService;

        public NumericEditorControl()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The caret goes to the end so that typing appends to the loaded value.
            Editor.CaretIndex = Editor.Text.Length;
            Editor.Focus();
        }

        private void OnTextPreview(object sender, TextCompositionEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            var newText = GetNewText(e.Text, textBox);

            if (!NumberValidatorService.ContainsOnlyValidSymbols(newText))
            {
                e.Handled = true;
            }
        }

        private string GetNewText(string input, TextBox textBox)
        {
            string newText;
            // Only a selection of the whole text is treated as replaced, which also covers an
            // empty box; any other selection is ignored and the input is inserted at the caret.
            if (textBox.SelectedText == textBox.Text)
            {
                newText = input;
            }
            else
            {
                newText = CalculateValue(textBox.Text, textBox.CaretIndex, input);
            }

            return newText;
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            var pastedText = GetValueFromClipboard(e)?.Trim();
            var newText = GetNewText(pastedText, textBox);

            if (!string.IsNullOrWhiteSpace(pastedText) && NumberValidatorService.ContainsOnlyValidSymbols(newText))
            {
                textBox.Text = newText;
                textBox.CaretIndex = newText.Length;
            }

            // The default paste is always cancelled, so rejected or empty clipboard text leaves
            // the box unchanged.
            e.CancelCommand();
            e.Handled = true;
        }

        private static string GetValueFromClipboard(DataObjectPastingEventArgs e)
        {
            // Unicode text is preferred over plain text, and other formats give null.
            if (e.DataObject.GetDataPresent(DataFormats.UnicodeText))
            {
                return e.DataObject.GetData(DataFormats.UnicodeText) as string;
            }
            if (e.DataObject.GetDataPresent(DataFormats.Text))
            {
                return e.DataObject.GetData(DataFormats.Text) as string;
            }
            return null;
        }

        private void OnKeyDownPreview(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private string CalculateValue(string originalValue, int carretIndex, string newInput)
        {
            if (carretIndex == 0)
            {
                return newInput + originalValue;
            }

            if (carretIndex == originalValue.Length)
            {
                return originalValue + newInput;
            }

            // For example, text 100 with caret 1 and input 5 gives 1500.
            return originalValue.Substring(0, carretIndex) + newInput + originalValue.Substring(carretIndex);
        }
    }
}
