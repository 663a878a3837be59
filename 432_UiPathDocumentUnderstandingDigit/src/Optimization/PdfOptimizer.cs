/*
 * Produces a smaller copy of a PDF. It opens the input with the given configuration options and,
 * when the scaling rules ask for it, swaps oversized pages for rasterized versions. It then
 * downsizes or recompresses embedded images page by page, strips structure data, signature
 * permissions, unused glyphs and document info, and saves with compressed, linearized output. The
 * caller gets the output stream rewound to its start.
 */
using System;
using System.IO;
using BitMiracle.Docotic.Pdf;
using UiPath.DocumentUnderstanding.Digitizer.Optimization.Processors;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Optimization
{
    internal static class PdfOptimizer
    {
        public static void CreateOptimizedPdf(Stream input, Stream output, ScalingConfiguration scalingConfiguration,
            PdfConfigurationOptions pdfConfigurationOptions)
        {
            // The input is rewound so the parser reads from the first byte even if the caller
            // already read from it, and the output is truncated so bytes from longer earlier
            // content cannot trail the newly saved file.
            input.Seek(0, SeekOrigin.Begin);
            output.SetLength(0);
            // The pdf variable is reassigned when a resized copy replaces it, so the finally block
            // disposes whichever document is current at that moment.
            var pdf = new PdfDocument(input, pdfConfigurationOptions);
            try
            {
                var scaling = new DocumentScaling(scalingConfiguration);
                if (scaling.PdfNeedsResizing(pdf))
                {
                    // The original is disposed only after the replacement is fully built; if
                    // ResizeDocument throws, pdf still refers to the original and the finally
                    // block disposes it.
                    var resized = ResizeDocument(pdf, scaling, pdfConfigurationOptions);
                    pdf.Dispose();
                    pdf = resized;
                }
                // Image reduction runs after resizing, so on rasterized pages it works on the page
                // image that was just inserted.
                for (int i = 0; i < pdf.PageCount; i++)
                {
                    ReduceImageResolution(pdf.Pages[i]);
                }

                pdf.RemoveStructureInformation();
                pdf.RemoveSignaturePermissions();
                foreach (var font in pdf.GetFonts())
                {
                    font.RemoveUnusedGlyphs();
                }
                // The document information entries are cleared so no metadata is written with the
                // saved file.
                pdf.Info.Clear(false);

                // Flate compression, object streams, removal of unused objects and unformatted
                // writing all shrink the file, and linearization lays it out so a viewer can show
                // the first page before the whole file is read.
                var pdfSaveOptions = new PdfSaveOptions
                {
                    Compression = PdfCompression.Flate,
                    UseObjectStreams = true,
                    RemoveUnusedObjects = true,
                    OptimizeIndirectObjects = true,
                    WriteWithoutFormatting = true,
                    Linearize = true
                };
                // The save options built above are passed to this call.
                pdf.Save(output, pdfSaveOptions);
                output.Seek(0, SeekOrigin.Begin);
            }
            finally
            {
                // Even when saving throws, the output is rewound and the current document is
                // released.
                output.Seek(0, SeekOrigin.Begin);
                pdf.Dispose();
            }
        }

        /// <summary>
        /// Copies every page into a new document and replaces each page that needs resizing. The
        /// source page is rendered to a TIFF stream at DetermineBestScale, a blank page is inserted
        /// at the same index, the image is drawn there at scale 1, and the old copy, now shifted to
        /// index + 1, is removed. Because each insert is matched by one removal, page indexes in
        /// both documents stay aligned. On any exception the partly built copy is disposed and the
        /// exception is rethrown, leaving inputPdf unchanged.
        /// </summary>
        private static PdfDocument ResizeDocument(PdfDocument inputPdf, DocumentScaling scaling, PdfConfigurationOptions options)
        {
            var outputDocument = inputPdf.CopyPages(0, inputPdf.PageCount);

            try
            {
                for (var pageIndex = 0; pageIndex < inputPdf.Pages.Count; pageIndex++)
                {
                    var pdfPage = inputPdf.Pages[pageIndex];
                    if (scaling.PdfPageNeedsResizing(pdfPage))
                    {
                        using (var pageAsTiffStream = options.StreamProvider.GetStream(0))
                        {
                            var scale = scaling.DetermineBestScale(pdfPage);
                            // The page is rendered from inputPdf, not from the copy, so the source
                            // content is always what gets rasterized.
                            DrawPageAsImage(inputPdf.Pages[pageIndex], scale, pageAsTiffStream);
                            pageAsTiffStream.Seek(0, SeekOrigin.Begin);

                            var newPage = outputDocument.InsertPage(pageIndex);
                            PdfImageUtils.DrawImageInPdf(outputDocument, newPage, pageAsTiffStream, 1);
                            outputDocument.RemovePage(pageIndex + 1);
                        }
                    }
                }
            }
            catch
            {
                outputDocument.Dispose();
                throw;
            }

            return outputDocument;
        }

        /// <summary>
        /// Renders a page to a fit-size TIFF: the target is the orientation-adjusted page size
        /// times scale, so a 612 x 792 page at scale 2 targets 1224 x 1584. A white background
        /// keeps transparent areas white in the image.
        /// </summary>
        private static void DrawPageAsImage(PdfPage pdfPage, float scale, Stream outputStream)
        {
            // image size depends on page orientation
            var pageSize = PdfHelper.GetAdjustedPageSize(pdfPage);
            var drawOptions = PdfDrawOptions.CreateFitSize(new PdfSize(pageSize.Width * scale, pageSize.Height * scale), true);
            drawOptions.BackgroundColor = new PdfRgbColor(255, 255, 255);
            drawOptions.Compression = ImageCompressionOptions.CreateTiff();
            pdfPage.Save(outputStream, drawOptions);
        }

        /// <summary>
        /// Shrinks oversized images to the size they are actually painted at, using 1.6 pixels per
        /// point with JPEG quality 80. An image painted in a 100 x 50 point box gets a 160 x 80
        /// target, so a 1000 x 500 pixel image is resized to 160 x 80. Masks, masked images and
        /// images under 8 pixels on either side are skipped. At most one branch applies to each
        /// image: resize, else Group 4 fax for bilevel images not already CCITT, else JPEG for
        /// 8-bit, three-or-more-component images not already JPEG or JPEG 2000.
        /// </summary>
        private static void ReduceImageResolution(PdfPage pdfPage)
        {
            // documented limitations:
            // changed (resized or compress options) images must not be mask
            // changed (resized or compress options) images must not have a mask defined
            // images smaller than 8 pixels cannot be fast-changed
            const int MinSensibleImageSize = 8;
            foreach (var paintedPage in pdfPage.GetPaintedImages())
            {
                var image = paintedPage.Image;
                if (image.IsMask || image.Mask != null || image.Width < MinSensibleImageSize || image.Height < MinSensibleImageSize)
                {
                    continue;
                }

                const float pointsToPixels = 1.6f;
                const int jpegQuality = 80;

                // Math.Max keeps each target at least one pixel when an image is painted in tiny
                // bounds; for example, 0.4 points gives (int)0.64 = 0, which becomes 1.
                int maxWidthEstimate = Math.Max(1, (int)(paintedPage.Bounds.Width * pointsToPixels));
                int maxHeightEstimate = Math.Max(1, (int)(paintedPage.Bounds.Height * pointsToPixels));

                // A resize happens when either pixel dimension exceeds its estimate.
                if (maxWidthEstimate < image.Width || maxHeightEstimate < image.Height)
                {
                    image.ResizeTo(maxWidthEstimate, maxHeightEstimate, PdfImageCompression.Jpeg, jpegQuality);
                }
                else if (image.ComponentCount == 1 && image.BitsPerComponent == 1 && image.Compression != PdfImageCompression.Ccitt)
                {
                    image.RecompressWithGroup4Fax();
                }
                // if image can be further compressed (originally uncompressed or lossless)
                else if (image.BitsPerComponent == 8 && image.ComponentCount >= 3 &&
                         image.Compression != PdfImageCompression.Jpeg && 
                         image.Compression != PdfImageCompression.Jpeg2000)
                {
                    image.RecompressWithJpeg(jpegQuality);
                }
            }
        }
    }
}
