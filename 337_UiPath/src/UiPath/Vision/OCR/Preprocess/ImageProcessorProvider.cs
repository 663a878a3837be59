using System;

namespace UiPath.Vision.OCR.Preprocess
{
    public enum ImageEngine
    {
        Aforge,
        Magick,
        OpenCv,
    }

    public static class ImageProcessorProvider
    {
        /// <summary>
        /// A new processor of the given image library. No OpenCV processor is part of this build.
        /// </summary>
        public static BaseImageProcessor GetProcessor(ImageEngine engine)
        {
            switch (engine)
            {
                case ImageEngine.Aforge:
                    return new AforgePreprocessor();
                case ImageEngine.Magick:
                    return new MagickPreprocessor();
                default:
                    throw new NotSupportedException("No image processor for " + engine);
            }
        }
    }
}
