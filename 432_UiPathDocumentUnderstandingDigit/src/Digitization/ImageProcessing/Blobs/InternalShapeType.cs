/*
 * Coarse shape class stored on ExtendedBlob next to PolygonType.
 */
namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs
{
    public enum InternalShapeType
    {
        Unknown,
        Circle,
        Triangle,
        Quadrilateral
    }
}
