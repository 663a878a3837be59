/*
 * Immutable pixel position with 16-bit unsigned coordinates, used for Blob pixels.
 */
namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs
{
    internal readonly struct ShortCoordinate
    {
        public ushort X { get; }
        public ushort Y { get; }

        public ShortCoordinate(ushort x, ushort y)
        {
            X = x;
            Y = y;
        }
    }
}
