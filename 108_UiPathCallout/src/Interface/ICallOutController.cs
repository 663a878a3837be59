using System;
using System.Drawing;
using System.Windows;

namespace UiPath.Callout.Interface
{
    public delegate void CalloutResultHandler(object sender, CalloutResultHandlerArgs e);

    /// <summary>
    /// The callout window around a form: placed beside a target, owned by the target's window and
    /// closed by the form, the user or a timer.
    /// </summary>
    public interface ICallOutController
    {
        event CalloutResultHandler CalloutClose;

        void RenderOffScreen();

        void Reposition(Rectangle targetRect, double calloutWidth, double calloutHeight, Rectangle screenWorkArea);

        void SetParent(IntPtr parentWindowHandle);

        void SetCloseTimer(int timeInSeconds);

        Window GetWindow();
    }
}
