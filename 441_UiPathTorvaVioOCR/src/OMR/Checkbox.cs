using System.Collections.Generic;
using System.Drawing;

namespace UiPath.TorvaVio.OCR.OMR
{
    /// <summary>
    /// A detected checkbox: its corner points, whether it is ticked, its bounding rectangle and the
    /// confidence that it is a checkbox.
    /// </summary>
    internal sealed class Checkbox
    {
        public IReadOnlyList<Point> CornerPoints { get; }
        public bool IsChecked { get; }
        public Rectangle Rectangle { get; }
        public float Confidence { get; }

        public Checkbox(Point[] cornerPoints, bool isChecked, Rectangle rectangle, float confidence)
        {
            CornerPoints = cornerPoints;
            IsChecked = isChecked;
            Rectangle = rectangle;
            Confidence = confidence;
        }
    }
}
