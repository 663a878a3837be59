using System.Windows;
using System.Windows.Input;

namespace UiPath.ClipboardAI.Controls.SchemaMatching;

internal partial class CopiedDataPanelView
{
    public CopiedDataPanelView()
    {
        InitializeComponent();
    }

    public Size ImageViewerAllocatedSize => RefCopiedDataImageView.ImageViewerAllocatedSize;

    // Focus is redirected to an invisible TextBlock (RefBlurTarget).
    protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
        base.OnGotKeyboardFocus(e);

        // If focus already sits on a child (like RefBlurTarget) rather than on this view, return.
        if (!IsKeyboardFocused && IsKeyboardFocusWithin)
        {
            return;
        }

        // Focus lands on RefBlurTarget only when this view itself holds keyboard focus. Because
        // the move puts focus within the view, the early return above keeps the handler from
        // refocusing again.
        Keyboard.Focus(RefBlurTarget);
    }
}
