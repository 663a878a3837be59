using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UiPath.Studio.App.Desktop.Utilities.Drawing
{
    public static class IconTools
    {
        /// <summary>
        /// The icon that the system shows for the file, as a frozen image; null when it has none.
        /// </summary>
        public static DrawingImage GetDrawingImageForFile(string path)
        {
            try
            {
                using (var icon = Icon.ExtractAssociatedIcon(path))
                {
                    if (icon == null)
                    {
                        return null;
                    }

                    var source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    var image = new DrawingImage(new ImageDrawing(source, new Rect(0, 0, source.Width, source.Height)));
                    image.Freeze();
                    return image;
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                return null;
            }
        }
    }
}
