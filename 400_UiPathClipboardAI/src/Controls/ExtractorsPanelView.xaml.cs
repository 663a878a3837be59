/*
 * Code-behind for the extractors panel: when the panel itself gets keyboard focus, or focus is not
 * inside it, focus is moved to RefBlurTarget.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UiPath.ClipboardAI.Controls;

internal partial class ExtractorsPanelView
{
    public ExtractorsPanelView()
    {
        InitializeComponent();
    }

    protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
        base.OnGotKeyboardFocus(e);
        if (IsKeyboardFocused || !IsKeyboardFocusWithin)
        {
            Keyboard.Focus(RefBlurTarget);
        }
    }
}
