using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UiPath.ClipboardAI.Behaviors;

/// <summary>
/// While a text box has the keyboard focus, a click anywhere else in its window moves the focus to the given target,
/// so the text box loses focus (and whatever its LostFocus does runs).
/// </summary>
internal static class BlurOnClickOutsideTextboxBehavior
{
    public static void Attach(TextBox textBox, UIElement focusTarget)
    {
        Window window = null;

        void OnWindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!textBox.IsMouseOver)
            {
                focusTarget.Focusable = true;
                Keyboard.Focus(focusTarget);
            }
        }

        textBox.GotKeyboardFocus += (_, _) =>
        {
            window = Window.GetWindow(textBox);
            if (window != null)
            {
                window.PreviewMouseDown += OnWindowPreviewMouseDown;
            }
        };
        textBox.LostKeyboardFocus += (_, _) =>
        {
            if (window != null)
            {
                window.PreviewMouseDown -= OnWindowPreviewMouseDown;
            }
        };
    }
}
