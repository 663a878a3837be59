using System;
using System.Drawing;

namespace UiPath.Shared.Recorder.Design.Windows.Contracts
{
    /// <summary>
    /// A window that shows a line of text over the screen and tells its size when it changes.
    /// </summary>
    internal interface IOverlayTextWindow : IWindow
    {
        event EventHandler<Size> WindowSizeChanged;

        string Text { get; set; }
    }
}
