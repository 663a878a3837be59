using System;
using System.Drawing;
using UiPath.Shared.Recorder.Contracts;

namespace UiPath.Shared.Recorder.Design.Windows.Contracts
{
    /// <summary>
    /// A message shown during a selection; a cancelable one has a close button and hands on its clicks and
    /// keys.
    /// </summary>
    internal interface IToastWindow : IWindow
    {
        event EventHandler Cancel;
        event EventHandler<MouseInputEventArgs> WindowMouseUp;
        event EventHandler<KeyboardInputEventArgs> WindowKeyDown;
        event EventHandler<KeyboardInputEventArgs> WindowKeyUp;
        event EventHandler<Size> WindowSizeChanged;

        string Message { get; set; }

        bool IsCancelable { get; set; }

        void MouseClick(Point position);
    }
}
