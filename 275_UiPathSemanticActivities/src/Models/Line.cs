/*
 * An immutable segment between two points; its Length is computed once, in the constructor.
 */
using System.Drawing;

namespace UiPath.Semantic.Activities.Models
{
    internal class Line
    {
        public Line(Point p1, Point p2)
        {
            P1 = p1;
            P2 = p2;
            // This is the Manhattan distance, not the straight-line distance: (0,0) to (3,4) gives
            // 3 + 4 = 7, not 5.
            Length = Math.Abs(P1.X - P2.X) + Math.Abs(P1.Y - P2.Y);
        }

        public Point P1 { get; }
        public Point P2 { get; }
        public int Length { get; }

        public override string ToString()
        {
            return $"P1=[{P1}], P2=[{P2}], Length={Length}";
        }

        public static readonly Line Empty = new(Point.Empty, Point.Empty);
    }
}
