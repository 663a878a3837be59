/*
 * Pairs a window handle with its screen rectangle for drawing.
 */
using System.Drawing;

namespace UiPath.ChildSession.Client
{
    internal record VisibleWindow(
        nint windowHandle,
        Rectangle windowRect);
}
