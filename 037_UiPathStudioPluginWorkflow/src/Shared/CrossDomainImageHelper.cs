/*
 * Converts WPF DrawingImage values to and from a byte payload tagged with a type handle, so an
 * image can be carried as plain data and rebuilt later. A drawing that wraps a single bitmap
 * travels as PNG bytes tagged with the ImageDrawing handle. Any other drawing travels as XAML text
 * of the whole DrawingImage, tagged with the DrawingGroup handle. FromCrossDomainData picks its
 * decoding from that tag, so the two methods must agree on it. Both methods trace exceptions and
 * return null rather than throw.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Shared
{
    public static class CrossDomainImageHelper
    {
        public static CrossDomainImageData FromDrawingImage(DrawingImage image)
        {
            if (image == null)
            {
                return null;
            }

            try
            {
                // Only an ImageDrawing whose source is a BitmapSource is encoded as PNG. An
                // ImageDrawing with any other source is traced and falls through to the null
                // return; it is not sent as XAML.
                if (image.Drawing is ImageDrawing imageDrawing)
                {
                    if (imageDrawing.ImageSource is BitmapSource bitmapSource)
                    {
                        var encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                        using (var imageMemoryStream = new MemoryStream())
                        {
                            encoder.Save(imageMemoryStream);
                            return new CrossDomainImageData
                            {
                                Data = imageMemoryStream.ToArray(),
                                TypeHandle = typeof(ImageDrawing).TypeHandle
                            };
                        }
                    }

                    Trace.TraceError($"Unknown image source type: {imageDrawing.ImageSource.GetType()}");
                }
                else
                {
                    using (var serializedImageValue = new MemoryStream())
                    {
                        // The whole DrawingImage is written, not only its Drawing, which is why
                        // the reading side expects XamlReader.Load to give back a DrawingImage.
                        XamlWriter.Save(image, serializedImageValue);
                        return new CrossDomainImageData
                        {
                            Data = serializedImageValue.ToArray(),
                            TypeHandle = typeof(DrawingGroup).TypeHandle
                        };
                    }
                }
            }
            catch (Exception e)
            {
                e.Trace();
            }

            return null;
        }

        public static DrawingImage FromCrossDomainData(CrossDomainImageData crossDomainImageData)
        {
            if (crossDomainImageData?.Data != null)
            {
                try
                {
                    // Any handle other than ImageDrawing, including the DrawingGroup tag, takes
                    // the XAML path below.
                    if (crossDomainImageData.TypeHandle.Equals(typeof(ImageDrawing).TypeHandle))
                    {
                        var imageMemoryStream = new MemoryStream(crossDomainImageData.Data) { Position = 0 };
                        var result = new BitmapImage();
                        result.BeginInit();
                        result.StreamSource = imageMemoryStream;
                        result.EndInit();
                        // The drawing's bounds are the bitmap's pixel size, whatever its DPI; for
                        // example, a 32x16 PNG gives the rectangle 0,0,32,16.
                        var imageRect = new Rect(0, 0, result.PixelWidth, result.PixelHeight);
                        var imageDrawing = new ImageDrawing(result, imageRect);
                        // Freezing makes the drawing read-only and usable from threads other than
                        // the one that created it.
                        imageDrawing.Freeze();
                        return new DrawingImage(imageDrawing);
                    }

                    using (var serializedImageValue = new MemoryStream(crossDomainImageData.Data))
                    {
                        // A payload that loads as something other than a DrawingImage yields null
                        // through the as cast, without any trace.
                        return XamlReader.Load(serializedImageValue) as DrawingImage;
                    }
                }
                catch (Exception e)
                {
                    e.Trace();
                }
            }

            return null;
        }
    }
}
