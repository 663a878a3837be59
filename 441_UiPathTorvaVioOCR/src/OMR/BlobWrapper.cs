using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AForge;
using AForge.Imaging;
using AForge.Math.Geometry;

namespace UiPath.TorvaVio.OCR.OMR
{
    /// <summary>
    /// A blob with its outline, and the corners and kind of quadrilateral that the outline forms
    /// (no corners and Unknown when it is no quadrilateral).
    /// </summary>
    internal sealed class BlobWrapper
    {
        public Blob Blob { get; }
        public List<IntPoint> EdgePoints { get; }
        public List<IntPoint> CornerPoints { get; }
        public PolygonSubType PolygonSubType { get; }

        private BlobWrapper(Blob blob, List<IntPoint> edgePoints, List<IntPoint> cornerPoints, PolygonSubType polygonSubType)
        {
            Blob = blob;
            EdgePoints = edgePoints;
            CornerPoints = cornerPoints;
            PolygonSubType = polygonSubType;
        }

        public static BlobWrapper Wrap(BlobCounter blobCounter, SimpleShapeChecker shapeChecker, Blob blob)
        {
            var edgePoints = blobCounter.GetBlobsEdgePoints(blob);
            if (shapeChecker.IsQuadrilateral(edgePoints, out var corners))
            {
                return new BlobWrapper(blob, edgePoints, corners, shapeChecker.CheckPolygonSubType(corners));
            }

            return new BlobWrapper(blob, edgePoints, new List<IntPoint>(), PolygonSubType.Unknown);
        }

        public Point[] CornerPointsAsPoints()
        {
            return CornerPoints.Select(p => new Point(p.X, p.Y)).ToArray();
        }
    }
}
