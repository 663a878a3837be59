using System.Windows.Input;
using UiPath.Shared.Recorder.Enums;

namespace UiPath.Shared.Recorder.Design.Extensions
{
    /// <summary>
    /// WPF input values in the recorder's own terms.
    /// </summary>
    internal static class InputExtensions
    {
        /// <summary>
        /// Fractions are truncated, as the windows do with sizes.
        /// </summary>
        public static System.Drawing.Point ToDrawingPoint(this System.Windows.Point point) =>
            new System.Drawing.Point((int)point.X, (int)point.Y);

        public static SelectionMouseButton ToSelectionMouseButton(this MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Left:
                    return SelectionMouseButton.Left;
                case MouseButton.Middle:
                    return SelectionMouseButton.Middle;
                case MouseButton.Right:
                    return SelectionMouseButton.Right;
                default:
                    return SelectionMouseButton.Other;
            }
        }
    }
}
