/*
 * Extension helpers for System.Drawing: one outlines a rectangle from its four corners, and the
 * other traces a point sequence and closes it with an arrowhead that shows the drawing direction.
 */
using System.Collections.Generic;
using System.Drawing;

namespace UiPath.TorvaVio.Utils.Debugging
{
    internal static class GraphicsExtensions
    {
        internal static void DrawRectangle(
            this Graphics graphics,
            Pen pen,
            RectangleF rectangle)
        {
            var p1 = rectangle.Location;
            // Adding a SizeF to a PointF gives the opposite corner, so p1 and p2 are diagonal and
            // p3 and p4 fill in the other two corners.
            var p2 = rectangle.Location + rectangle.Size;
            var p3 = new PointF(p2.X, p1.Y);
            var p4 = new PointF(p1.X, p2.Y);
            graphics.DrawLine(pen, p1, p3);
            graphics.DrawLine(pen, p3, p2);
            graphics.DrawLine(pen, p2, p4);
            graphics.DrawLine(pen, p4, p1);
        }

        internal static void DrawPolygonWithArrow(this Graphics graphics, Pen pen, IEnumerable<PointF> polygon)
        {
            using var enumerator = polygon.GetEnumerator();
            enumerator.MoveNext();
            // The first point is kept so the closing edge can return to it.
            var last = enumerator.Current;
            var previous = last;

            while (enumerator.MoveNext())
            {
                var point = enumerator.Current;
                graphics.DrawLine(pen, previous, point);
                previous = point;
            }

            // The closing edge stops 90% of the way to the first point. For example, from (0,0) to
            // (10,0) it ends at the arrow tip (9,0).
            graphics.DrawLine(pen, previous.X, previous.Y, .1f * previous.X + .9f * last.X, .1f * previous.Y + .9f * last.Y);
            // Each wing runs from the tip to the 80% point, shifted sideways by a tenth of the
            // edge vector; in the example the wings end at (8,1) and (8,-1).
            graphics.DrawLine(pen, .1f * previous.X + .9f * last.X, .1f * previous.Y + .9f * last.Y,
                .2f * previous.X + .8f * last.X - .1f * (last.Y - previous.Y),
                .2f * previous.Y + .8f * last.Y + .1f * (last.X - previous.X));
            graphics.DrawLine(pen, .1f * previous.X + .9f * last.X, .1f * previous.Y + .9f * last.Y,
                .2f * previous.X + .8f * last.X + .1f * (last.Y - previous.Y),
                .2f * previous.Y + .8f * last.Y - .1f * (last.X - previous.X));
        }
    }
}
