using System;
using System.Drawing;
using Newtonsoft.Json;

namespace UiPath.DocumentProcessing.Contracts
{
    /// <summary>
    /// The four corners of a word's outline, which may be rotated.
    /// </summary>
    public sealed class Polygon
    {
        public PointF[] Points { get; }

        [JsonConstructor]
        public Polygon(PointF[] points)
        {
            if (points == null || points.Length != 4)
            {
                throw new ArgumentException("A polygon needs four points", nameof(points));
            }

            Points = points;
        }

        public Polygon(System.Collections.Generic.IEnumerable<PointF> points)
            : this(System.Linq.Enumerable.ToArray(points))
        {
        }
    }
}
