using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization;

namespace UiPath.Vision.OCR
{
    /// <summary>
    /// An image and the options to read it with, as sent to the host: the image travels as PNG.
    /// </summary>
    [DataContract]
    public class OCRInput : IDisposable
    {
        [DataMember] public byte[] ImagePng { get; private set; }
        [DataMember] public OCROptions Options { get; private set; }

        public OCRInput(Image image, OCROptions options)
        {
            Options = options ?? throw new ArgumentNullException(nameof(options));
            if (image == null)
                throw new ArgumentNullException(nameof(image));
            using (var ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                ImagePng = ms.ToArray();
            }
        }

        /// <summary>A new bitmap decoded from the PNG, with its resolution; the caller owns it.</summary>
        public Bitmap GetImage()
        {
            using (var ms = new MemoryStream(ImagePng))
            using (var bmp = new Bitmap(ms))
            {
                var image = new Bitmap(bmp);
                image.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);
                return image;
            }
        }

        public void Dispose()
        {
            ImagePng = null;
        }
    }
}
