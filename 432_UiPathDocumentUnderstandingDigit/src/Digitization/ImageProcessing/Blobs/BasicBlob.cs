/*
 * BasicBlob keeps only a bounding rectangle, and Blob adds the coordinates of the pixels the blob
 * covers, which the fill routines in OmrImageUtils read one by one.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs
{
    internal class BasicBlob
    {
        public Rectangle Rectangle { get; }

        public BasicBlob(Rectangle rectangle)
        {
            Rectangle = rectangle;
        }
    }

    internal class Blob : BasicBlob
    {
        public ShortCoordinate[] CoveredPixelCoordinates { get; }

        public Blob(Rectangle rectangle, ShortCoordinate[] coveredPixelCoordinates) : base(rectangle)
        {
            CoveredPixelCoordinates = coveredPixelCoordinates;
        }
    }
}
