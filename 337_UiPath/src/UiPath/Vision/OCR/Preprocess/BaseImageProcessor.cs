using System;
using System.Drawing;

namespace UiPath.Vision.OCR.Preprocess
{
    /// <summary>
    /// An image library's preprocessing steps. Attach hands an image in; the steps may replace
    /// <see cref="Image"/>; Detach hands the processed image back to the caller, who then owns it.
    /// </summary>
    public abstract class BaseImageProcessor : IDisposable
    {
        protected Bitmap Image { get; set; }

        public virtual void Attach(Bitmap image)
        {
            Image = image;
        }

        public virtual Bitmap Detach()
        {
            var image = Image;
            Image = null;
            return image;
        }

        public abstract void Binarize(byte threshold);
        public abstract void Deskew();
        public abstract void Grayscale();
        public abstract void Invert();
        public abstract void RemoveLines();
        public abstract void Scale(double scale);
        public abstract void Sharpen();

        public void Apply(GenericAlgorithm algorithm)
        {
            switch (algorithm.Type)
            {
                case AlgorithmType.InvertImage:
                    Invert();
                    break;
                default:
                    throw new NotSupportedException("Unknown algorithm " + algorithm.Type);
            }
        }

        /// <summary>An image still attached is disposed with the processor.</summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Image?.Dispose();
                Image = null;
            }
        }
    }
}
