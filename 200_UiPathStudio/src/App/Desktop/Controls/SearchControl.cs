using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UiPath.Studio.App.Desktop.Controls
{
    /// <summary>
    /// Search box of the tool windows: runs its search command with the text each time the text
    /// changes (an empty text clears the search).
    /// </summary>
    public class SearchControl : TextBox
    {
        public static readonly DependencyProperty SearchCommandProperty =
            DependencyProperty.Register(nameof(SearchCommand), typeof(ICommand), typeof(SearchControl));

        public ICommand SearchCommand
        {
            get => (ICommand)GetValue(SearchCommandProperty);
            set => SetValue(SearchCommandProperty, value);
        }

        /// <summary>Puts the keyboard focus in the box and selects its text.</summary>
        public void FocusAndSelectTextBox()
        {
            Focus();
            Keyboard.Focus(this);
            SelectAll();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (SearchCommand?.CanExecute(Text) == true)
            {
                SearchCommand.Execute(Text);
            }
        }
    }
}
