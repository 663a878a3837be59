using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace UiPath.Vision.Core.Shared.Engines
{
    /// <summary>
    /// An image as an engine library takes it: PNG bytes and the size. A bitmap converts to it.
    /// </summary>
    public class VisionImage
    {
        public byte[] ImageData { get; }
        public int Width { get; }
        public int Height { get; }

        public VisionImage(Bitmap bitmap)
        {
            Width = bitmap.Width;
            Height = bitmap.Height;
            using (var ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);
                ImageData = ms.ToArray();
            }
        }

        public static implicit operator VisionImage(Bitmap bitmap)
        {
            return bitmap == null ? null : new VisionImage(bitmap);
        }
    }
}
