using System.Drawing;

namespace UiPath.TorvaVio.TableProcessing
{
    /// <summary>
    /// A page image with its correlation id and the skew angle measured on the whole page; the caller keeps
    /// ownership of the bitmap.
    /// </summary>
    internal sealed class ImageData
    {
        public ImageData(Bitmap bitmap, string id, float skewAngle)
        {
            Bitmap = bitmap;
            Id = id;
            SkewAngle = skewAngle;
        }

        public Bitmap Bitmap { get; }

        public string Id { get; }

        public float SkewAngle { get; }

        public Size Size => Bitmap.Size;
    }
}
