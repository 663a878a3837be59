/*
 * Holds one contour-extraction result: bounding box, fullness ratio, traced outline points,
 * simplified corner points, a detailed polygon class, a coarse shape class and a four-corner flag.
 * All values are set once in the constructor.
 */
using System.Collections.Generic;
using System.Drawing;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs
{
    internal class ExtendedBlob
    {
        public Rectangle Rectangle { get; }
        public float Fullness { get; }

        public IReadOnlyList<Point> EdgePoints { get; private set; }
        public IReadOnlyList<Point> CornerPoints { get; private set; }

        public PolygonType PolygonType { get; private set; }

        public InternalShapeType ShapeType { get; private set; }

        public bool IsQuadrilateral { get; private set; }

        public ExtendedBlob(
            Rectangle rectangle,
            float fullness,
            IReadOnlyList<Point> edgePoints,
            IReadOnlyList<Point> cornerPoints,
            PolygonType polygonType,
            InternalShapeType shapeType,
            bool isQuadrilateral)
        {
            // Fullness must be strictly positive, so a box with no foreground pixels is rejected.
            Check.Condition(fullness > 0.00f, nameof(fullness));

            Rectangle = rectangle;
            Fullness = fullness;
            EdgePoints = edgePoints;
            CornerPoints = cornerPoints;
            PolygonType = polygonType;
            ShapeType = shapeType;
            IsQuadrilateral = isQuadrilateral;
        }
    }
}
