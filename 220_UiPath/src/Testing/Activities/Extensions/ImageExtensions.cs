/*
 * Converts images between byte arrays, Base64 text and WPF BitmapImage without letting a
 * conversion error escape. Byte-to-text and text-to-byte failures are traced and yield an empty
 * string or an empty array. Decoding to a bitmap reuses ToByteArray and falls back to a blank
 * BitmapImage if loading fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Media.Imaging;

namespace UiPath.Testing.Activities.Extensions
{
    public static class ImageExtensions
    {
        /// <summary>
        /// Shared zero-length result for blank input, so no new array is allocated on that path.
        /// </summary>
        private static readonly byte[] s_emptyByteArray = new byte[0];

        public static string ToBase64String(this byte[] imageArray)
        {
            if (imageArray == null)
            {
                return string.Empty;
            }

            try
            {
                return Convert.ToBase64String(imageArray);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }

            return string.Empty;
        }

        public static BitmapImage ToBitmapImage(this string base64Image)
        {
            try
            {
                // BeginInit and EndInit bracket the StreamSource assignment, so decoding happens
                // at EndInit, where bad image data throws into the catch below.
                var image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = new MemoryStream(base64Image.ToByteArray());
                image.EndInit();
                return image;
            }
            catch
            {
                //Fallback to an empty image.
                return new BitmapImage();
            }
        }

        public static byte[] ToByteArray(this string base64Image)
        {
            // Null, empty or whitespace-only text returns the shared empty array without calling
            // the Base64 decoder.
            if (string.IsNullOrWhiteSpace(base64Image))
            {
                return s_emptyByteArray;
            }

            try
            {
                return Convert.FromBase64String(base64Image);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }

            return new byte[0];
        }
    }
}
