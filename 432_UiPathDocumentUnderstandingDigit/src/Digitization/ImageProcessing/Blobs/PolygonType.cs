/*
 * Shape classes from ShapeDetector; Unknown covers outlines that fit no listed class.
 */
namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs
{
    public enum PolygonType
    {
        Unknown,
        
        Trapezoid,
        
        RightAngledTrapezoid,
        
        Parallelogram,
        
        Rectangle,

        Rhombus,
        
        Square,

        Triangle,
    }
}
