/*
 * Rewrites a PDF into a smaller copy that keeps a searchable text layer. CreateOptimizedPdf first
 * uses DocumentScaling to replace over-wide pages with rasterized copies. It then walks the
 * tokenized document's pages, downsampling or recompressing the images painted on each page. On
 * pages whose text came from an image, it draws every word invisibly at its box. Finally it strips
 * structure information, signature permissions, unused glyphs and document info, and saves with
 * Flate compression, object streams and linearization. The helpers share each page's canvas, so a
 * font, rendering mode or transform set by one affects later drawing on that page.
 */
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using BitMiracle.Docotic.Pdf;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.PDF.Optimization.Processors;

namespace UiPath.TorvaVio.PDF.Optimization
{
    internal static class PdfOptimizer
    {
        public static void CreateOptimizedPdf(Stream input,
            Stream output,
            TokenizedDocument document,
            OperationContext context,
            ScalingConfiguration scalingConfiguration)
        {
            Trace.TraceInformation("[{0}] Creating Optimized PDF", document.DocumentId);
            // The input is rewound and the output truncated so callers can pass streams that were
            // already read or written.
            input.Seek(0, SeekOrigin.Begin);
            output.SetLength(0);
            // This variable may be replaced by a resized copy below, and the finally block
            // disposes whichever instance it holds at that point.
            var originalPdf = new PdfDocument(input, PdfStreamProvider.Configuration);
            try
            {
                var scaling = new DocumentScaling(scalingConfiguration);
                if (scaling.PdfNeedsResizing(originalPdf))
                {
                    var scaledPdf = ResizeDocument(originalPdf, scaling);
                    // The old document is disposed only after the resized copy has been fully
                    // built from it.
                    originalPdf.Dispose();
                    originalPdf = scaledPdf;
                }

                // The loop is bounded by the tokenized model's page count and matches pages by
                // index, so the model and the PDF must line up page for page.
                for (var currentPage = 0; currentPage < document.Pages.Length; currentPage++)
                {
                    // Cancellation is checked once per page. Because nothing has been saved yet, a
                    // cancellation leaves the output empty.
                    context.CancellationToken.ThrowIfCancellationRequested();
                    var pdfPage = originalPdf.Pages[currentPage];
                    var docPage = document.Pages[currentPage];

                    ReduceImageResolution(pdfPage);

                    // Only pages recognized from an image get the invisible word layer. Other
                    // pages keep their existing content apart from the image recompression.
                    if (docPage.ProcessingSource == ProcessingSource.Image)
                    {
                        DrawTextOverImage(originalPdf, pdfPage, docPage);
                    }
                }

                originalPdf.RemoveStructureInformation();
                originalPdf.RemoveSignaturePermissions();

                foreach (var pdfFont in originalPdf.GetFonts())
                {
                    pdfFont.RemoveUnusedGlyphs();
                }

                originalPdf.Info.Clear();
                originalPdf.SaveOptions.Compression = PdfCompression.Flate;
                originalPdf.SaveOptions.UseObjectStreams = true;
                originalPdf.SaveOptions.RemoveUnusedObjects = true;
                originalPdf.SaveOptions.OptimizeIndirectObjects = true;
                originalPdf.SaveOptions.WriteWithoutFormatting = true;
                originalPdf.SaveOptions.Linearize = true;
                originalPdf.Save(output);
            }
            finally
            {
                // The output is rewound even on failure, so the caller always reads it from the
                // start.
                output.Seek(0, SeekOrigin.Begin);
                originalPdf.Dispose();
            }
        }

        /// <summary>
        /// Copies every page, then rasterizes each page wider than the target plus tolerance. The
        /// page is rendered to a TIFF at its best scale, a new page holding that image is inserted
        /// at the same index, and the copied page is removed. Pages within the width limit stay as
        /// copied vector content. On any failure the partial copy is disposed before rethrowing, so
        /// the caller only has the input document to dispose.
        /// </summary>
        private static PdfDocument ResizeDocument(PdfDocument inputPdf, DocumentScaling scaling)
        {
            // we need an exact replica of the pdf, with no scaling to allow the text searchable layer to be correct
            var pdf = inputPdf.CopyPages(0, inputPdf.PageCount);
            try
            {
                for (var currentPage = 0; currentPage < inputPdf.Pages.Count; currentPage++)
                {
                    var originalPage = inputPdf.Pages[currentPage];
                    if (scaling.PdfPageNeedsResizing(originalPage) == false)
                    {
                        continue;
                    }

                    using (var imageStream = new MemoryStream())
                    {
                        var bestScale = scaling.DetermineBestScale(originalPage);
                        // The page is rendered from inputPdf rather than from the copy, because
                        // the copy's page at this index is the one being replaced.
                        DrawPageAsImage(inputPdf.Pages[currentPage], bestScale, imageStream);
                        imageStream.Seek(0, SeekOrigin.Begin);

                        using (var image = Image.FromStream(imageStream))
                        {
                            var pagePlaceholder = pdf.InsertPage(currentPage);
                            // A scale of 1 is used because the image was already rendered at the
                            // target size.
                            PdfImageUtils.DrawImageInPdf(pdf, pagePlaceholder, image, 1);
                            // InsertPage pushed the copied page to the next index, so removing it
                            // there keeps the page count and page order unchanged.
                            pdf.RemovePage(currentPage + 1);
                        }
                    }
                }
            }
            catch
            {
                pdf.Dispose();
                throw;
            }

            return pdf;
        }

        /// <summary>
        /// Renders one page as a TIFF on a white background, fitted to the rotation-aware adjusted
        /// page size times scale. For example, a 1224x792 page at scale 0.5 is fitted into 612x396.
        /// </summary>
        private static void DrawPageAsImage(PdfPage pdfPage, float scale, MemoryStream outputStream)
        {
            var pageSize = PdfHelper.GetAdjustedPageSize(pdfPage);
            var pdfDrawOptions = PdfDrawOptions.CreateFitSize(
                new PdfSize(pageSize.Width * scale, pageSize.Height * scale),
                true);
            pdfDrawOptions.BackgroundColor = new PdfRgbColor(Color.White);
            pdfDrawOptions.Compression = ImageCompressionOptions.CreateTiff();
            pdfPage.Save(outputStream, pdfDrawOptions);
        }

        /// <summary>
        /// Words whose box is Box.None are skipped. Boxes are scaled by the ratio of the PDF page
        /// width to the model page width. For example, with a model width of 2448 and a page width
        /// of 612 the ratio is 0.25, so a box at top 400, left 800 becomes top 100, left 200.
        /// Invisible rendering keeps the words selectable without covering the image. Rotation is
        /// applied once, before any word is drawn.
        /// </summary>
        private static void DrawTextOverImage(PdfDocument pdf, PdfPage pdfPage, TokenizedPage docPage)
        {
            pdfPage.Canvas.TextRenderingMode = PdfTextRenderingMode.Invisible;
            ApplyRotation(pdfPage);

            var tokenizedWords = docPage.Sections.SelectMany(section => section.WordGroups).SelectMany(wordgroup => wordgroup.Words).Where(w => w.Box != UiPath.DocumentProcessing.Contracts.Box.None);
            var ratio = pdfPage.Width / docPage.Size.Width;
            foreach (var docWord in tokenizedWords)
            {
                var textBox = docWord.Box;
                if (System.Math.Abs(ratio - 1d) > double.Epsilon)
                {
                    textBox = UiPath.DocumentProcessing.Contracts.Box.CreateUnchecked(textBox.Top * ratio, textBox.Left * ratio, textBox.Width * ratio, textBox.Height * ratio);
                }

                PdfRectangle wordRect = textBox.ToRectangle();
                pdfPage.Canvas.TextPosition = wordRect.Location;
                // The font size is grown until the word spans its box width.
                AdjustFontSize(pdfPage.Canvas, docWord.Text, wordRect.Size);
                // The fallback order is the canvas's current font, then built-in Courier Bold,
                // then Helvetica Bold, and the first font that draws without throwing wins. When
                // all three fail, the same number of spaces is drawn so the word still occupies
                // its place in the text layer.
                if (!TryDrawWithFont(pdfPage, docWord.Text, wordRect, pdfPage.Canvas.Font) &&
                    !TryDrawWithFont(pdfPage, docWord.Text, wordRect, pdf.AddFont(PdfBuiltInFont.CourierBold)) &&
                    !TryDrawWithFont(pdfPage, docWord.Text, wordRect, pdf.AddFont(PdfBuiltInFont.HelveticaBold)))
                {
                    TryDrawWithFont(pdfPage, new string(' ', docWord.Text.Length), wordRect, pdfPage.Canvas.Font);
                }
            }
        }

        /// <summary>
        /// Any exception from drawing is reported as false instead of propagating. The finally
        /// block restores the canvas font, so a fallback font never carries over to the next word.
        /// </summary>
        private static bool TryDrawWithFont(PdfPage pdfPage, string text, PdfRectangle rect, PdfFont font)
        {
            var initialFont = pdfPage.Canvas.Font;
            try
            {
                pdfPage.Canvas.Font = font;
                pdfPage.Canvas.DrawString(text, rect, PdfTextAlign.Left, PdfVerticalAlign.Top);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
                pdfPage.Canvas.Font = initialFont;
            }
        }

        /// <summary>
        /// Rotates and translates the canvas according to the page's rotation, using the width and
        /// height read before any transform. A rotation value outside the four listed cases leaves
        /// the canvas unchanged.
        /// </summary>
        private static void ApplyRotation(PdfPage page)
        {
            var width = page.Width;
            var height = page.Height;

            switch (page.Rotation)
            {
                case PdfRotation.NoRotation:
                    break;
                case PdfRotation.Deg90:
                    page.Canvas.RotateTransform(90);
                    page.Canvas.TranslateTransform(-height, 0);
                    break;
                case PdfRotation.Deg180:
                    page.Canvas.RotateTransform(180);
                    page.Canvas.TranslateTransform(-width, -height);
                    break;
                case PdfRotation.Deg270:
                    page.Canvas.RotateTransform(270);
                    page.Canvas.TranslateTransform(0, -width);
                    break;
            }
        }

        // we want to scale the text so that we cover the image text - scrolling is more likely to stop at a token
        private static void AdjustFontSize(PdfCanvas pdfCanvas, string text, PdfSize pdfSize)
        {
            // The font size starts at 5 points and grows in steps of 0.5. For example, text
            // measuring 30 wide at size 5 reaches 42 at size 7 after four steps and stops against
            // a 40-wide box. The size never goes below 5, so a box narrower than the text at size
            // 5 keeps size 5.
            pdfCanvas.FontSize = 5;
            double lastMeasuredWidth = 0;
            while (true)
            {
                var stringSize = pdfCanvas.MeasureText(text);
                // The second condition stops the loop when a step does not change the width. For
                // example, empty text measures 0, which equals the initial lastMeasuredWidth, so
                // the method returns at once instead of looping forever.
                if (stringSize.Width >= pdfSize.Width || stringSize.Width == lastMeasuredWidth)
                {
                    return;
                }

                lastMeasuredWidth = stringSize.Width;
                pdfCanvas.FontSize += 0.5;
            }
        }

        /// <summary>
        /// Skips masks, images that have a mask, and images smaller than 8 pixels on either side.
        /// The target size is 1.6 pixels per unit of the painted bounds, and a larger image is
        /// resized to it with JPEG at quality 80. For example, a 3000x2000 image painted at 600x400
        /// becomes 960x640. Images that are not reduced are recompressed instead: 1-bit
        /// single-component images as Group 4 fax, and 8-bit images with three or more components
        /// as JPEG.
        /// </summary>
        private static void ReduceImageResolution(PdfPage pdfPage)
        {
            var paintedImages = pdfPage.GetPaintedImages();
            foreach (PdfPaintedImage pdfPaintedImage in paintedImages)
            {
                var pdfImage = pdfPaintedImage.Image;
                if (pdfImage.IsMask ||
                    pdfImage.Mask != null ||
                    pdfImage.Width < 8 ||
                    pdfImage.Height < 8)
                {
                    continue;
                }

                // Math.Max keeps a painted area of zero size from giving a zero target dimension.
                var newWidth = System.Math.Max(1, (int)(pdfPaintedImage.Bounds.Width * 1.6f));
                var newHeight = System.Math.Max(1, (int)(pdfPaintedImage.Bounds.Height * 1.6f));
                if (newWidth < pdfImage.Width || newHeight < pdfImage.Height)
                {
                    pdfImage.ResizeTo(newWidth, newHeight, PdfImageCompression.Jpeg, 80);
                    // A resized image skips the recompression checks below, because the resize has
                    // already re-encoded it as JPEG.
                    continue;
                }

                if (pdfImage.ComponentCount == 1 && pdfImage.BitsPerComponent == 1)
                {
                    if (pdfImage.Compression != PdfImageCompression.Fax)
                    {
                        pdfImage.RecompressWithGroup4Fax();
                    }

                    continue;
                }

                if (pdfImage.BitsPerComponent == 8 &&
                    pdfImage.ComponentCount >= 3/*RGB or more*/&&
                    pdfImage.Compression != PdfImageCompression.Jpeg &&
                    pdfImage.Compression != PdfImageCompression.JpegXR)
                {
                    pdfImage.RecompressWithJpeg(80);
                }
            }
        }
    }
}
