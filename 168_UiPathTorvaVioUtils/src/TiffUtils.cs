/*
 * Splits a multi-page TIFF into one single-page TIFF stream per page, and joins such streams back
 * into one multi-page TIFF. ExtractPages(Stream, Stream, int, int) chains the two steps to copy a
 * page range, and it disposes the page streams. Building follows the GDI+ multi-frame sequence:
 * save the first page with MultiFrame, add each later page with FrameDimensionPage, then write
 * Flush.
 */
using System;
using System.Collections.Immutable;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace UiPath.TorvaVio.Utils
{
    internal static class TiffUtils
    {
        /// <summary>
        /// Returns every page of the document, and the caller must dispose the returned streams.
        /// </summary>
        public static ImmutableArray<MemoryStream> SplitTiffPages(Stream stream)
        {
            using (var image = Image.FromStream(stream))
            {
                var pageCount = image.GetFrameCount(FrameDimension.Page);
                return ExtractPages(0, pageCount, image);
            }
        }

        public static void ExtractPages(Stream input, Stream output, int startIndex, int pageCount)
        {
            // Throws before the try block if the range does not fit, so no page streams exist yet
            // to dispose.
            var tiffImageStreams = SplitTiffPages(input, startIndex, pageCount);

            try
            {
                BuildMultiPageTiff(tiffImageStreams, output);
            }
            finally
            {
                // Runs whether or not building succeeds, so page streams are released even when
                // encoding throws.
                foreach (var stream in tiffImageStreams)
                    stream?.Dispose();
            }
        }

        internal static void BuildMultiPageTiff(ImmutableArray<MemoryStream> tiffImageStreams, Stream output)
        {
            // An empty range would leave no first page to start the output file.
            if (tiffImageStreams.IsEmpty)
                throw new InvalidOperationException("Could not extract page range from tiff");

            using (var image = Image.FromStream(tiffImageStreams[0]))
            {
                // First throws if no registered encoder reports the image/tiff MIME type.
                var encoder = ImageCodecInfo.GetImageEncoders().First(i => i.MimeType == "image/tiff");

                using (var encoderParameters = new EncoderParameters(2))
                using (var encoderParameter1 = new EncoderParameter(Encoder.Compression, (long) EncoderValue.CompressionLZW))
                using (var encoderParameter2 = new EncoderParameter(Encoder.SaveFlag, (long) EncoderValue.MultiFrame))
                {
                    encoderParameters.Param[0] = encoderParameter1;
                    encoderParameters.Param[1] = encoderParameter2;
                    // The MultiFrame flag opens a multi-frame file on output and writes the first
                    // page into it.
                    image.Save(output, encoder, encoderParameters);
                }
                using (var encoderParameters = new EncoderParameters(2))
                using (var encoderParameter1 = new EncoderParameter(Encoder.Compression, (long) EncoderValue.CompressionLZW))
                using (var encoderParameter2 = new EncoderParameter(Encoder.SaveFlag, (long) EncoderValue.FrameDimensionPage))
                {
                    encoderParameters.Param[0] = encoderParameter1;
                    encoderParameters.Param[1] = encoderParameter2;

                    // Appends the remaining pages in their original order.
                    foreach (var stream in tiffImageStreams.Skip(1))
                        using (var encodedPageImage = Image.FromStream(stream))
                            image.SaveAdd(encodedPageImage, encoderParameters);
                }
                using (var encoderParameters = new EncoderParameters(1))
                using (var encoderParameter2 = new EncoderParameter(Encoder.SaveFlag, (long) EncoderValue.Flush))
                {
                    encoderParameters.Param[0] = encoderParameter2;
                    // Flush ends the multi-frame file; without it the output is left incomplete.
                    image.SaveAdd(encoderParameters);
                }
            }
        }

        public static ImmutableArray<MemoryStream> SplitTiffPages(Stream stream, int startIndex, int pageCount)
        {
            using (var image = Image.FromStream(stream))
            {
                var sourcePageCount = image.GetFrameCount(FrameDimension.Page);
                // Example: startIndex 2 with pageCount 3 reads pages 2, 3 and 4, so the source
                // needs at least 5 pages.
                Check.Condition((startIndex + pageCount <= sourcePageCount), "There are not enough pages in the tiff file");

                return ExtractPages(startIndex, pageCount, image);
            }
        }

        /// <summary>
        /// Each selected page becomes a separate single-page TIFF held in a new MemoryStream.
        /// </summary>
        private static ImmutableArray<MemoryStream> ExtractPages(int startIndex, int pageCount, Image bitmap)
        {
            var builder = ImmutableArray.CreateBuilder<MemoryStream>();
            for (var i = startIndex; i < startIndex + pageCount; i++)
            {
                bitmap.SelectActiveFrame(FrameDimension.Page, i);
                var currentFrameStream = new MemoryStream();
                bitmap.Save(currentFrameStream, ImageFormat.Tiff);
                // Rewinds the stream so that a later Image.FromStream reads it from the start.
                currentFrameStream.Position = 0;
                builder.Add(currentFrameStream);
            }
            return builder.ToImmutable();
        }
    }
}
