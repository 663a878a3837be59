using System.Drawing;

namespace UiPath.Core
{
    /// <summary>Calls into the desktop that the designers make.</summary>
    public static class NativeMethods
    {
        /// <summary>The mouse cursor's position on the screen, in pixels.</summary>
        public static Point GetMousePosition()
        {
            return System.Windows.Forms.Cursor.Position;
        }
    }
}
