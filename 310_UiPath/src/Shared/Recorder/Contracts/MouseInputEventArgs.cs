using System;
using System.Drawing;
using UiPath.Shared.Recorder.Enums;

namespace UiPath.Shared.Recorder.Contracts
{
    /// <summary>
    /// A mouse click during a selection: where, and with which button.
    /// </summary>
    internal class MouseInputEventArgs : EventArgs
    {
        public MouseInputEventArgs(Point position, SelectionMouseButton button)
        {
            Position = position;
            Button = button;
        }

        public Point Position { get; }

        public SelectionMouseButton Button { get; }
    }
}
