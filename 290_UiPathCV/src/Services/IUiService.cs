using System;
using System.Drawing;

namespace UiPath.CV.Services
{
    /// <summary>
    /// Gives the screen element of a window handle.
    /// </summary>
    public interface IUiService
    {
        IUiElement Create(IntPtr windowHandle);
    }

    /// <summary>
    /// A window on screen: where it is, its display's scale, and bringing it to the front.
    /// </summary>
    public interface IUiElement : IDisposable
    {
        /// <summary>How long, in milliseconds, an action waits for the window to respond.</summary>
        int Timeout { get; set; }

        double DisplayDpiScaleFactor { get; }

        Rectangle GetAbsolutePosition();

        void BringToForeground();
    }
}
