// Stand-in for the editor library's auto-complete box: a content control that holds the text, the
// items offered and whether the list is open; the content (set by the user of the control) shows them.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/editors", "ActiproSoftware.Windows.Controls.Editors")]

namespace ActiproSoftware.Windows.Controls.Editors
{
    public class AutoCompleteBox : ContentControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(AutoCompleteBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));

        /// <summary>Raised when the text changes (here always as the user's change).</summary>
        public event System.EventHandler<AutoCompleteBoxEventArgs> TextChanged;

        /// <summary>Raised when the user picks an item of the list; a handler may change the text it gives.</summary>
        public event System.EventHandler<AutoCompleteBoxEventArgs> SuggestionChosen;

        /// <summary>The text that an item gives the box.</summary>
        protected virtual string ConvertToString(object itemToConvert) => itemToConvert?.ToString();

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var box = (AutoCompleteBox)d;
            box.TextChanged?.Invoke(box, new AutoCompleteBoxEventArgs(null, (string)args.NewValue, AutoCompleteBoxChangeReason.User));
        }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(AutoCompleteBox));

        public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register(
            nameof(IsPopupOpen), typeof(bool), typeof(AutoCompleteBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public bool IsPopupOpen
        {
            get => (bool)GetValue(IsPopupOpenProperty);
            set => SetValue(IsPopupOpenProperty, value);
        }
    }
}

namespace ActiproSoftware.Windows.Controls.Editors
{
    /// <summary>The parts of a duration that a time span editor lets the user change.</summary>
    [System.Flags]
    public enum TimeSpanEditableParts
    {
        None = 0,
        Days = 1,
        Hours = 2,
        Minutes = 4,
        Seconds = 8,
        Milliseconds = 16
    }
}

namespace ActiproSoftware.Windows.Controls.Editors
{
    /// <summary>Why the auto-complete box's text changed.</summary>
    public enum AutoCompleteBoxChangeReason
    {
        User,
        Programmatic
    }

    /// <summary>The item and text of an auto-complete box's change.</summary>
    public class AutoCompleteBoxEventArgs : System.EventArgs
    {
        public AutoCompleteBoxEventArgs(object item, string text, AutoCompleteBoxChangeReason reason)
        {
            Item = item;
            Text = text;
            Reason = reason;
        }

        public object Item { get; }

        public string Text { get; set; }

        public AutoCompleteBoxChangeReason Reason { get; }
    }
}
