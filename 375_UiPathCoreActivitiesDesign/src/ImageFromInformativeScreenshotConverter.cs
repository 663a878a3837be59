/*
 * Turns a screenshot string into a WPF image. A string recognised as an image hash loads
 * <hash>.png from the images folder, and any other string is decoded as Base64 PNG data. If the
 * hashed file is missing, the built-in no_image resource is shown instead. Failures are logged and
 * give null, and conversion is one-way.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UiPath.Core.Activities.Design
{
    internal class ImageFromInformativeScreenshotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                try
                {
                    var base64 = value as string;
                    Stream stream = null;
                    
                    if (InformativeImageHelper.IsImageHash(base64)) {
                        string filePath = Path.Combine(InformativeImageHelper.ImagesFolder(), base64 + ".png");
                    if (File.Exists(filePath)) {
                            BitmapImage bitmap = new BitmapImage();
                            bitmap.BeginInit();
                            // OnLoad reads the whole file during EndInit, so the bitmap does not
                            // keep the file open afterwards.
                            bitmap.CacheOption = BitmapCacheOption.OnLoad;
                            bitmap.UriSource = new Uri(filePath);
                            bitmap.EndInit();
                            return bitmap;
                        } else
                        {
                            stream = new MemoryStream();
                            Properties.Resources.no_image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                            // Save leaves the stream positioned at its end, and rewinding lets the
                            // decoder read the PNG from the start.
                            stream.Position = 0;
                        }
                    } else
                    {
                        stream = new MemoryStream(System.Convert.FromBase64String(base64));
                    }
                    
                    // Only the first frame of the decoded PNG is returned.
                    return new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames[0];
                }
                catch (Exception ex)
                {
                    AppLog.Instance.Info(ex.Message);
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
