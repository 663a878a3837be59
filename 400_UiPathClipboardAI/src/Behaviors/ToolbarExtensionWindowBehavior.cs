using System.Windows;
using UiPath.ClipboardAI.Windows.Contracts;

namespace UiPath.ClipboardAI.Behaviors;

/// <summary>
/// A window that extends the toolbar moves with it: when the toolbar moves, the window moves by as much, until
/// either closes. Without a toolbar the window stays where it is.
/// </summary>
internal static class ToolbarExtensionWindowBehavior
{
    public static void Attach(IToolbarWindow toolbar, Window window)
    {
        if (toolbar == null || window == null)
        {
            return;
        }

        var left = toolbar.Left;
        var top = toolbar.Top;

        void OnToolbarLocationChanged(object sender, EventArgs e)
        {
            window.Left += toolbar.Left - left;
            window.Top += toolbar.Top - top;
            left = toolbar.Left;
            top = toolbar.Top;
        }

        void Detach(object sender, EventArgs e)
        {
            toolbar.LocationChanged -= OnToolbarLocationChanged;
            toolbar.Closed -= Detach;
            window.Closed -= Detach;
        }

        toolbar.LocationChanged += OnToolbarLocationChanged;
        toolbar.Closed += Detach;
        window.Closed += Detach;
    }
}
