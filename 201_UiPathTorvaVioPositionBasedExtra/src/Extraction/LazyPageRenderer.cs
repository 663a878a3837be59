/*
 * Renders one document page at most once, on the first GetRenderedPage call, and keeps the bitmap
 * in template coordinates together with its scale. Rendering writes the page to memory, decodes
 * it, corrects its orientation and applies the page's transformation matrix. Each call returns a
 * new RenderedImage around the same cached bitmap, and Dispose releases that bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.ImageProcessing;
using UiPath.TorvaVio.Data.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Extraction
{
    internal class LazyPageRenderer : IDisposable
    {
        /// <summary>
        /// Null until the first render; _renderScale is set together with it.
        /// </summary>
        private Bitmap _lazyBitmap;
        private readonly Box _rotatedPageSize;
        private readonly int _pageIndex;
        private readonly Rotation _pageRotation;
        private readonly Matrix _transformation;

        private readonly PageContentProvider _contentProvider;
        private double _renderScale;

        public RenderedImage GetRenderedPage()
        {
            // The null check is what makes rendering lazy; later calls reuse the cached bitmap and
            // scale.
            if (_lazyBitmap == null)
            {
                (_lazyBitmap, _renderScale) = RenderPageInTemplateCoordinates();
            }

            return new RenderedImage(_lazyBitmap, _renderScale);
        }

        public LazyPageRenderer(PageContentProvider contentProvider, Box rotatedPageSize, int pageIndex,
            Rotation pageRotation, Matrix transformation)
        {
            _rotatedPageSize = rotatedPageSize;
            _pageIndex = pageIndex;
            _pageRotation = pageRotation;
            _transformation = transformation;
            _contentProvider = contentProvider;
        }
        private ValueTuple<Bitmap, double> RenderPageInTemplateCoordinates()
        {
            using (var memory = new System.IO.MemoryStream())
            {
                _contentProvider.WritePage(_pageIndex, memory);

                // The decoded image is disposed when this block ends; only the bitmap returned by
                // TransformImage is kept.
                using (var image = new Bitmap(memory))
                {
                    ImageUtils.CorrectOrientation(image, _pageRotation);

                    var pageSizeRotated = Box.CreateSize((int)_rotatedPageSize.Width, (int)_rotatedPageSize.Height)
                                             .Transform(_transformation);
                    
                    // Ratio of the transformed template-size width to the decoded image width; for
                    // example, 1000 against a 2000-pixel-wide image gives 0.5.
                    var renderScale = (double)pageSizeRotated.Width / image.Width; // calculate the real render scale after converting the page page rotation
                    return (ImageUtils.TransformImage(
                        image,
                        _transformation,
                        (int)_rotatedPageSize.Width,
                        (int)_rotatedPageSize.Height,
                        renderScale), renderScale);
                }
            }
        }

        /// <summary>
        /// Only managed disposal happens; there is no finalizer, so a call with false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _lazyBitmap?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
