/*
 * Pairs an OcrImage with a function that picks one of its bitmaps. Bitmap and Size call that
 * function on every access, so the first access triggers the chosen lazy render.
 */
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.OCR
{
    internal sealed class OcrImageView
    {
        private readonly global::System.Func<OcrImage, global::System.Drawing.Bitmap> _bitmapGetter;
        private readonly OcrImage _ocrImage;

        public global::System.Drawing.Bitmap Bitmap => _bitmapGetter(_ocrImage);
        public global::System.Drawing.Size Size => Bitmap.Size;
        public string CorrelationId => _ocrImage.CorrelationId;

        public OcrImageView(OcrImage ocrImage, global::System.Func<OcrImage, global::System.Drawing.Bitmap> bitmapGetter)
        {
            _ocrImage = ocrImage;
            _bitmapGetter = bitmapGetter;
        }
    }
}
